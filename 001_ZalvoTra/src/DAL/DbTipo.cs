namespace ZalvoTra.DAL
{
	/// <summary>
	/// Which database SNMobileDatabase.getInstance opens: CUENTA is the session's own account.
	/// </summary>
	public enum DbTipo
	{
		CUENTA = 1
	}
}
