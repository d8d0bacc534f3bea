/// <summary>
/// Numbered history action types; the values are fixed, not sequential.
/// </summary>
public enum HistoryActionTypes {
	UserLogIn = 0,
	PlayUnlockTime = 6,
}
