/// <summary>
/// Incentive flag parameter kinds; Rate, valued 0, is the only one.
/// </summary>
public enum IncentiveFlagParamType {
	Rate = 0,
}
