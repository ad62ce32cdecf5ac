/// <summary>
/// Inspector cap on how many things of one spawn type a level may hold (element of
/// Engine.TypeLimits).
/// </summary>
[System.Serializable]
public class TypeLimit
{
	public LimitedSpawnType LimitedType;
	public int Limit;
}
