/// <summary>
/// Text codes for incentive dialogs, numbered 0 to 2.
/// </summary>
public enum IncentiveDialogTextCodeType {
	Both = 0,
	Positive = 1,
	Neutral = 2,
}
