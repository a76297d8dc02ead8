namespace App
{
    /// <summary>
    /// Marks the league kinds (SGKLeague, SRRLeague); nothing is called through it.
    /// </summary>
    public interface ILeague
    {
    }
}
