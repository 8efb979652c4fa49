// Invisible is the normal game, TSA the hardcore one (scanners off, their detectors on), Countdown the time trial.
public enum GameMode
{
	Invisible,
	TSA,
	Countdown
}
