/// <summary>
/// What a rewarded video gives.
/// </summary>
public enum RewardType
{
    Health,
    Armor
}
