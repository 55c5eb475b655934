// The two special missiles (indexes into missiles_data): anti-missile and support.
public enum SpecialMissileSlot
{
    AntiMissile = 15,
    Support = 16
}
