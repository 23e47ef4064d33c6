/// <summary>
/// Extra values a wall post may carry.
/// </summary>
public enum AdditionalPostDataType {
	AppTitle
}
