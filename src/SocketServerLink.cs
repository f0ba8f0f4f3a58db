using System;
using UnityEngine;

/// <summary>
/// Listens to the socket server's messages and raises one event for each. A message is written
/// "command:value:value...", the values in the order of the event's arguments and money types as
/// numbers.
/// </summary>
public class SocketServerLink
{
	public event Action<Money.MoneyTypes, int> OnRatingReward;
	public event Action<Money.MoneyTypes, int> OnSquadReward;
	public event Action<Money.MoneyTypes, int> OnTournamentReward;
	public event Action<Money.MoneyTypes, int> OnTerritoriesReward;
	public event Action<Money.MoneyTypes, int> OnWarBidReturned;
	public event Action<Money.MoneyTypes, long> OnSpecialReward;
	public event Action<int, int> OnServerRestart;
	public event Action<int> OnChangeLeague;
	public event Action<int> OnSquadChangeLeague;
	public event Action<int, int, string> OnGiftRewardDollars;
	public event Action<int, int, string> OnGiftRewardCrystals;
	public event Action OnCommanderPromotion;
	public event Action OnVIPPromotion;

	private static SocketServerLink m_Instance = null;

	public static SocketServerLink Instance
	{
		get {
			if(m_Instance == null)
			{
				m_Instance = new SocketServerLink();
				SocketServer.smartFox.OnServerMessage += m_Instance.OnServerMessage;
			}
			return m_Instance;
		}
	}

	void OnServerMessage(string message)
	{
		// The sender of a gift is the last value, so it may hold ':' itself.
		string[] v = message.Split(new char[] { ':' }, 4);
		switch(v[0])
		{
			case "rating_reward": OnRatingReward?.Invoke((Money.MoneyTypes)int.Parse(v[1]), int.Parse(v[2])); break;
			case "squad_reward": OnSquadReward?.Invoke((Money.MoneyTypes)int.Parse(v[1]), int.Parse(v[2])); break;
			case "tournament_reward": OnTournamentReward?.Invoke((Money.MoneyTypes)int.Parse(v[1]), int.Parse(v[2])); break;
			case "territories_reward": OnTerritoriesReward?.Invoke((Money.MoneyTypes)int.Parse(v[1]), int.Parse(v[2])); break;
			case "war_bid_returned": OnWarBidReturned?.Invoke((Money.MoneyTypes)int.Parse(v[1]), int.Parse(v[2])); break;
			case "special_reward": OnSpecialReward?.Invoke((Money.MoneyTypes)int.Parse(v[1]), long.Parse(v[2])); break;
			case "gift_reward":
				if((Money.MoneyTypes)int.Parse(v[1]) == Money.MoneyTypes.Crystals)
					OnGiftRewardCrystals?.Invoke(int.Parse(v[1]), int.Parse(v[2]), v[3]);
				else
					OnGiftRewardDollars?.Invoke(int.Parse(v[1]), int.Parse(v[2]), v[3]);
				break;
			case "server_restart": OnServerRestart?.Invoke(int.Parse(v[1]), int.Parse(v[2])); break;
			case "change_league": OnChangeLeague?.Invoke(int.Parse(v[1])); break;
			case "squad_change_league": OnSquadChangeLeague?.Invoke(int.Parse(v[1])); break;
			case "commander_promotion": OnCommanderPromotion?.Invoke(); break;
			case "vip_promotion":
				SAUser.vip_status = int.Parse(v[1]);
				OnVIPPromotion?.Invoke();
				break;
			default:
				Debug.LogError("Unknown server message: " + message);
				break;
		}
	}

	/// <summary>
	/// The server answers with a message for each reward it holds for the player.
	/// </summary>
	public void CheckRewards()
	{
		SocketServer.smartFox.Send("check_rewards");
	}

	public void CheckMoney()
	{
		SocketServer.smartFox.Send("check_money");
	}

	public void SendIRWorkTime(int seconds)
	{
		SocketServer.smartFox.Send("ir_work_time:" + seconds);
	}
}
