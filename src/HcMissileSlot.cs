// The two special missiles (indexes into missiles_data): anti-missile and support.
public enum HcMissileSlot
{
    SpecMsl1 = 15,
    SpecMsl2 = 16
}
