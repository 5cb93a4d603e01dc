/// <summary>
/// Curve type choice, Linear or Custom, used by CPC_Point's two curve-type fields.
/// </summary>
public enum CPC_ECurveType
{
	Linear,
	Custom
}
