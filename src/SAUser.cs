/// <summary>
/// The logged-in player.
/// </summary>
public static class SAUser
{
	public static int vip_status;
	public static int squad_id;
	public static int my_team;
	public static bool user_loaded;
}
