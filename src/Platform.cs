/// <summary>
/// Names the platforms a build can target: the default and one other.
/// </summary>
public enum Platform
{
	DEFAULT,
	AMAZON_ROCKMANIAC
}
