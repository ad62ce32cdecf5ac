/// <summary>
/// Weapon a Person carries; NONE (the default) is unarmed.
/// </summary>
public enum WalkerGunType
{
	NONE, Pistol, Rifle, Bazooka
}
