/// <summary>
/// One row of MenuController's inspector list of property values.
/// </summary>
[System.Serializable]
public class UIPropertyWatch
{
	public string name;
	public string value;
}
