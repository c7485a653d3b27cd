/// <summary>
/// Five plane kinds with consecutive values zero through four.
/// </summary>
enum AiroPlaneType
{
	AiroPlaneType_1 = 0,
	AiroPlaneType_2 = 1,
	AiroPlaneType_3 = 2,
	AiroPlaneType_4 = 3,
	AiroPlaneType_5 = 4,
}
