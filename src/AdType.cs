/// <summary>
/// Kinds of ad. MoreGame, numbered 1, is the only member.
/// </summary>
public enum AdType {
	MoreGame = 1,
}
