/// <summary>
/// How a rewarded video ended; the order matches the ad network's own results.
/// </summary>
public enum RewardVideoResults
{
    Finished,
    Skipped,
    Failed
}
