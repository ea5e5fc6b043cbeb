/// <summary>
/// A character's own skill: none, or Magnet, which keeps magnetActive true.
/// </summary>
public enum PlayerSkill
{
	None,
	Magnet
}
