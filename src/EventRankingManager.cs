/// <summary>
/// Data shapes for event ranking: a wrapper around one event's id and its four start and end times,
/// kept as strings.
/// </summary>
public static class EventRankingManager {
	public class EventInformation {
		public EventInfo EventInfoBean;
	}

	public class EventInfo {
		public int eventId;
		public string ttlStartDatetime;
		public string ttlEndDatetime;
		public string eventStartDatetime;
		public string eventEndDatetime;
	}
}
