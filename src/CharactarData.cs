/// <summary>
/// The upgrade levels of one character, as PlayerData.GetCharacterData reads them.
/// </summary>
public class CharactarData
{
	public int helmetLv;
	public int bootsLv;
	public int shieldLv;
}
