/// <summary>
/// Survival-mode record of points, the wave count and three wave values.
/// </summary>
public class SURVIVALSAVE
{
	public int points;

	public int waves;

	public int[] wave = new int[3];
}
