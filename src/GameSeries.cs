/// <summary>
/// The game series a scene belongs to, read through getGameSeriesType.
/// </summary>
public enum GameSeries
{
	AstroBoy_Run,
	DC_Run
}
