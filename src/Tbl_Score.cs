/// <summary>
/// Score table row: id, score and insert time as text.
/// </summary>
public class Tbl_Score
{
	public int Id { get; set; }
	public int Score { get; set; }
	public string InsertTime { get; set; }
}
