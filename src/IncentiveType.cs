/// <summary>
/// Incentive kinds numbered from 0; each non-zero kind adds a kind of point.
/// </summary>
public enum IncentiveType {
	None = 0,
	ContinuePointAdd = 1,
	ChancePointAdd = 2,
	DiamondPointAdd = 3,
}
