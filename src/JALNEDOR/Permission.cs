namespace JALNEDOR
{
	// Android runtime (dangerous) permissions; None for a name that is none of them.
	public enum Permission
	{
		None,
		ReadCalendar,
		WriteCalendar,
		Camera,
		ReadContacts,
		WriteContacts,
		GetAccounts,
		AccessFineLocation,
		AccessCoarseLocation,
		RecordAudio,
		ReadPhoneState,
		CallPhone,
		ReadCallLog,
		WriteCallLog,
		UseSip,
		ProcessOutgoingCalls,
		BodySensors,
		SendSms,
		ReceiveSms,
		ReadSms,
		ReceiveWapPush,
		ReceiveMms,
		ReadExternalStorage,
		WriteExternalStorage,
	}
}
