// Spin-wheel prize kinds that are not missile indexes; -1 is gold.
public enum RewardType
{
    BronzePoint = -2,
    Gold = -1
}
