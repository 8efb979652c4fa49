/// <summary> An enemy the GameManager pauses while the camera looks elsewhere or a menu is open. </summary>
public interface IPausableEnemy
{
    void Pause();
    void Unpause();
}
