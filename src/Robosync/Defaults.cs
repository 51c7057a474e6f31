namespace Robosync
{
    /// <summary>
    /// Static readonly, not const, so callers read these values at run time.
    /// </summary>
    class Defaults
    {
        public static readonly int ENABLE_SIMULATE_IO = -1; // Robocopy standard, alternative 2
        public static readonly bool DISABLE_OUTPUT_ON_CONSOLE = false; // Fenster anzeigen wenn Batch gestartet wird
    }
}
