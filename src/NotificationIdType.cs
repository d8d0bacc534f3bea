/// <summary>
/// Ids for local notifications. PowerUp, numbered 0, is the only one.
/// </summary>
public enum NotificationIdType {
	PowerUp = 0,
}
