/// <summary>
/// Stage table row; ORMAccess sets Id to game mode × 10000 + stage.
/// </summary>
public class Tbl_Stage
{
	public int Id { get; set; }
	public int GameMode { get; set; }
	public int Stage { get; set; }
	public int Stage_Data { get; set; }
}
