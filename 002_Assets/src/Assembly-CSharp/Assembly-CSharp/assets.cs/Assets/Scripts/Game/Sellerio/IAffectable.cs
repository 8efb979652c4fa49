public interface IAffectable
{
}
