/// <summary>
/// Which slot of its ship a weapon sits in; saved ship layouts refer to weapons by this index.
/// </summary>
[System.Serializable]
public class WeaponSlot {
	public int index;
}
