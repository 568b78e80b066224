/*
 * Metric ids sent to the server. MetricManager sends a metric's int value under the key "mid" and
 * saves the names of metrics sent once, so both names and values are part of the server and save
 * formats and must not change.
 */
namespace DRAVATRO
{
    public enum ValnorexMetricIDs
    {
        /// <summary>
        /// One paid game: game time, jackpot won (0/1), continues and tickets of players 1 to 3.
        /// </summary>
        SMID_PAIDGAME_STATS = 1,
    }
}
