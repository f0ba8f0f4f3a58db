/*
 * Shows reward and notice dialogs when the shared SocketServerLink instance raises its events, and
 * moves to other menus on request. Start subscribes every handler before calling CheckRewards,
 * starts a one-time connection check, and saves the current language to PlayerPrefs. Currency
 * rewards are shown through CreateBonusDialog, which creates a new dialog from bonusDialogPrefab
 * under the dialog camera. Pressing the dialog's Get button runs BonusClick, which hides that
 * dialog and asks the link to check money. Plain notices use MessageGirl02Dialog, and OnDestroy
 * removes the same thirteen handlers that Start adds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu : MonoBehaviour 
{
	void Awake()
	{
		// Application.targetFrameRate is global, so this caps the whole app at 30 frames per
		// second, not only this menu.
		Application.targetFrameRate = 30;
	}

	// Use this for initialization
	void Start () 
	{
        // These are events on a singleton that can outlive this component, so OnDestroy must
        // remove each handler added here.
        SocketServerLink.Instance.OnRatingReward += OnRatingReward;
        SocketServerLink.Instance.OnSquadReward += OnSquadReward;
        SocketServerLink.Instance.OnTournamentReward += OnTournamentReward;
        SocketServerLink.Instance.OnTerritoriesReward += OnTerritoriesReward;
        SocketServerLink.Instance.OnSpecialReward += OnSpecialReward;
        SocketServerLink.Instance.OnWarBidReturned +=OnWarBidReturned;
		SocketServerLink.Instance.OnServerRestart +=OnServerRestart;
        SocketServerLink.Instance.OnChangeLeague += OnChangeLeague;
        SocketServerLink.Instance.OnSquadChangeLeague += OnSquadChangeLeague;
        SocketServerLink.Instance.OnGiftRewardDollars += OnGiftRewardDollars;
        SocketServerLink.Instance.OnGiftRewardCrystals += OnGiftRewardCrystals;
        SocketServerLink.Instance.OnCommanderPromotion += OnCommanderPromotion;
        SocketServerLink.Instance.OnVIPPromotion += OnVIPPromotion;
        StartCoroutine(CheckConnection());
        PlayerPrefs.SetString("language_str", Localization.GetCurrentLanguage());
        // The handlers are subscribed above, before this call, so a reward event that the check
        // raises has a listener waiting for it.
        SocketServerLink.Instance.CheckRewards();
	}

    /// <summary>
    /// Waits ten seconds one time and then checks the SmartFox connection. If it is down, it asks
    /// the scene's ConnectionControl to reconnect. It does not repeat the check.
    /// </summary>
    IEnumerator CheckConnection()
    {
        yield return new WaitForSeconds(10);

        if (!SocketServer.smartFox.IsConnected)
        {
            ConnectionControl cc = FindObjectOfType(typeof(ConnectionControl)) as ConnectionControl;
            cc.SocketConnect();
        }
    }
    /// <summary>
    /// Every reward event builds a new dialog, so two events in a row show two separate dialogs.
    /// Only the header and text keys change between the reward handlers, and each one attaches the
    /// same Get and Facebook click handlers.
    /// </summary>
    void OnRatingReward(Money.MoneyTypes moneytype, int value)
    {
        BonusDialog bd = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("RATING_REWARD_HEADER")), Localization.GetTranslationForWord(Localization.GetWord("RATING_REWARD_TEXT")),
            Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")), Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
        bd.SetBonusValue(moneytype, value);
        bd.Show();
        // BonusClick finds the dialog by going two parents up from the clicked button, so the Get
        // button must stay at that depth in the prefab.
        bd.getButton.OnClickUIItem +=BonusClick;
        // The share component is added to the Facebook button each time a dialog is shown, not
        // placed in the prefab.
        bd.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
        bd.facebookButton.OnClickUIItem +=OnFacebookClick;
    }

    /// <summary>
    /// This follows the same flow as OnRatingReward, using the squad keys.
    /// </summary>
    void OnSquadReward(Money.MoneyTypes moneytype, int value)
    {
        BonusDialog bd = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("SQUAD_REWARD_HEADER")), Localization.GetTranslationForWord(Localization.GetWord("SQUAD_REWARD_TEXT")),
            Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")), Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
        bd.SetBonusValue(moneytype, value);
        bd.Show();
        bd.getButton.OnClickUIItem +=BonusClick;
        bd.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
        bd.facebookButton.OnClickUIItem +=OnFacebookClick;
    }

    /// <summary>
    /// This follows the same flow, using the tournament keys.
    /// </summary>
    void OnTournamentReward(Money.MoneyTypes moneytype, int value)
    {
        BonusDialog bd = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("TOURNAMENT_REWARD_HEADER")), Localization.GetTranslationForWord(Localization.GetWord("TOURNAMENT_REWARD_TEXT")),
            Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")), Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
        bd.SetBonusValue(moneytype, value);
        bd.Show();
        bd.getButton.OnClickUIItem +=BonusClick;
        bd.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
        bd.facebookButton.OnClickUIItem +=OnFacebookClick;
    }

    /// <summary>
    /// This follows the same flow, using the territories keys.
    /// </summary>
    void OnTerritoriesReward(Money.MoneyTypes moneytype, int value)
    {
        BonusDialog bd = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("TERRITORIES_REWARD_HEADER")), Localization.GetTranslationForWord(Localization.GetWord("TERRITORIES_REWARD_TEXT")),
            Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")), Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
        bd.SetBonusValue(moneytype, value);
        bd.Show();
        bd.getButton.OnClickUIItem +=BonusClick;
        bd.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
        bd.facebookButton.OnClickUIItem +=OnFacebookClick;
    }

    /// <summary>
    /// The moneytype parameter is ignored because the event itself fixes the currency to dollars.
    /// The sender name is added straight after the translated text with no separator, and the
    /// header reuses the rating reward key.
    /// </summary>
    void OnGiftRewardDollars(int moneytype, int value, string from)
    {
        BonusDialog bd = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("RATING_REWARD_HEADER")), Localization.GetTranslationForWord(Localization.GetWord("GIFT_REWARD_TEXT")) + from,
            Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")), Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
        bd.SetBonusValue(Money.MoneyTypes.Dollars, value);
        bd.Show();
        bd.getButton.OnClickUIItem += BonusClick;
        bd.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
        bd.facebookButton.OnClickUIItem += OnFacebookClick;
    }

    /// <summary>
    /// This is the crystals twin of OnGiftRewardDollars. It also ignores moneytype and takes the
    /// currency from the event.
    /// </summary>
    void OnGiftRewardCrystals(int moneytype, int value, string from)
    {
        BonusDialog bd = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("RATING_REWARD_HEADER")), Localization.GetTranslationForWord(Localization.GetWord("GIFT_REWARD_TEXT")) + from,
            Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")), Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
        bd.SetBonusValue(Money.MoneyTypes.Crystals, value);
        bd.Show();
        bd.getButton.OnClickUIItem += BonusClick;
        bd.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
        bd.facebookButton.OnClickUIItem += OnFacebookClick;
    }

    /// <summary>
    /// The league number is added to the text key only, so league 3 looks up
    /// CHANGE_LEAGUE_DIALOG_TEXT_3 while the header stays fixed.
    /// </summary>
    void OnChangeLeague(int league)
    {
        MessageGirl02Dialog mes = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
        mes.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("CHANGE_LEAGUE_DIALOG_HEADER")));
        mes.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("CHANGE_LEAGUE_DIALOG_TEXT_" + league)));
        mes.Show();
    }

    /// <summary>
    /// Unlike OnChangeLeague, both the header key and the text key end in the league number.
    /// </summary>
    void OnSquadChangeLeague(int league)
    {
        MessageGirl02Dialog mes = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
        mes.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("CHANGE_SQUAD_LEAGUE_DIALOG_HEADER_" + league)));
        mes.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("CHANGE_SQUAD_LEAGUE_DIALOG_TEXT_" + league)));
        mes.Show();
    }

    /// <summary>
    /// The minute count t is placed between two translated phrases. For example, type 1 with t = 15
    /// gives the daily "starts in" text, then " 15 ", then the daily minutes text. A type other
    /// than 0, 1 or 2 sets no message, but the header is still shown.
    /// </summary>
    void OnServerRestart(int t, int type)
    {
        MessageGirl02Dialog mes = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
        mes.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("SERVER_MAINTENANCE_HEADER")));
        switch (type)
        {
            case 0:
                mes.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("SERVER_MAINTENANCE_STARTS_IN")) + " " + t + " " + Localization.GetTranslationForWord(Localization.GetWord("SERVER_MAINTENANCE_MINUTES")));
                break;
            case 1:
                mes.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("SERVER_DAILY_MAINTENANCE_STARTS_IN")) + " " + t + " " + Localization.GetTranslationForWord(Localization.GetWord("SERVER_DAILY_MAINTENANCE_MINUTES")));
                break;
            case 2:
                mes.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("SERVER_WEEKLY_MAINTENANCE_STARTS_IN")) + " " + t + " " + Localization.GetTranslationForWord(Localization.GetWord("SERVER_WEEKLY_MAINTENANCE_MINUTES")));
                break;
        }
        mes.Show();
    }

    void OnSpecialReward(Money.MoneyTypes moneytype, long value)
    {
        string message;
        // Platforms are checked in the order Amazon, Google, iOS. The first match picks the
        // store-specific text key, and the generic key is the fallback.
        if (NativePlugin.IsAmazon())
        {
            message = "SPECIAL_REWARD_TEXT_AMAZON";
        }
        else if (NativePlugin.IsGoogle())
        {
            message = "SPECIAL_REWARD_TEXT_GOOGLE_PLAY";
        }
        else if (NativePlugin.IsIOS())
        {
            message = "SPECIAL_REWARD_TEXT_APP_STORE";
        }
        else
        {
            message = "SPECIAL_REWARD_TEXT";
        }
        BonusDialog bd = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("SPECIAL_REWARD_HEADER")), Localization.GetTranslationForWord(Localization.GetWord(message)),
                Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")), Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
        // Booster rewards pack three counts into one long, six decimal digits each. For example,
        // 3000002000001 splits into 1 (lowest digits), 2 (middle digits) and 3 (the rest, divided
        // by 10^12). Other money types pass the value through as an int.
        if (moneytype == Money.MoneyTypes.Boosters) bd.SetBoosterValue((int)(value % 1000000L), (int)(value / 1000000L % 1000000L), (int)(value / 1000000000000L));
        else bd.SetBonusValue(moneytype, (int)value);
        bd.Show();
        bd.getButton.OnClickUIItem += BonusClick;
        bd.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
        bd.facebookButton.OnClickUIItem += OnFacebookClick;
    }

    /// <summary>
    /// This follows the same bonus flow, using the war bid returned keys.
    /// </summary>
    void OnWarBidReturned(Money.MoneyTypes moneytype, int value)
    {
        BonusDialog bd = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("WAR_BID_RETURNED_HEADER")), Localization.GetTranslationForWord(Localization.GetWord("WAR_BID_RETURNED_TEXT")),
            Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")), Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
        bd.SetBonusValue(moneytype, value);
        bd.Show();
        bd.getButton.OnClickUIItem += BonusClick;
        bd.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
        bd.facebookButton.OnClickUIItem += OnFacebookClick;
    }

    /// <summary>
    /// This only shows a notice, with no currency or buttons to wire.
    /// </summary>
    void OnCommanderPromotion()
    {
        MessageGirl02Dialog mes = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
        mes.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("COMMANDER_PROMOTION_HEADER")));
        mes.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("COMMANDER_PROMOTION_TEXT")));
        mes.Show();
    }

    void OnVIPPromotion()
    {
        MessageGirl02Dialog mes = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
        mes.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("VIP_PROMOTION_HEADER")));
        // The current SAUser.vip_status is added after a space, read when the event arrives.
        mes.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("VIP_PROMOTION_TEXT")) + " " + SAUser.vip_status);
        mes.Show();
    }

    /// <summary>
    /// This is shared by every bonus dialog's Get button. It hides the dialog that owns the clicked
    /// button, asks the link to recheck money, and then plays the gem sound.
    /// </summary>
    void BonusClick(tk2dUIItem item)
    {
        BonusDialog bd = item.transform.parent.parent.GetComponent<BonusDialog>();
        bd.Hide();
        SocketServerLink.Instance.CheckMoney();
        Sounds.menu.PlaySound("get_gems");
    }

	/// <summary>
	/// This only plays the share sound and does nothing else with the click.
	/// </summary>
	void OnFacebookClick(tk2dUIItem item)
	{
		Sounds.gameMenu.PlaySound ("share");
	}

    /// <summary>
    /// The prefab's root must carry a BonusDialog, because CreateBonusDialog calls GetComponent on
    /// the root object.
    /// </summary>
    public GameObject bonusDialogPrefab;
    BonusDialog CreateBonusDialog(string header, string subheader, string getbuttonText, string facebookButtonText)
    {
        GameObject dialogObject  = (GameObject)Instantiate(bonusDialogPrefab);
        // The dialog is parented to centerPosition of the DialogCamera on the object tagged
        // "DialogCamera". Resetting localPosition to zero then puts the dialog exactly at that
        // point.
        dialogObject.transform.parent = GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().centerPosition;
        dialogObject.transform.localPosition = Vector3.zero;

        BonusDialog dialog = dialogObject.GetComponent<BonusDialog>();
        dialog.SetHeader(header);
        dialog.SetSubHeader(subheader);
        dialog.SetGetButtonText(getbuttonText);
        dialog.SetFacebookButtonText(facebookButtonText);
        return dialog;
    }

    /// <summary>
    /// This removes the same thirteen handlers that Start added, in a different order.
    /// </summary>
    void OnDestroy()
    {
        SocketServerLink.Instance.OnSquadReward -= OnSquadReward;
        SocketServerLink.Instance.OnTournamentReward -= OnTournamentReward;
        SocketServerLink.Instance.OnTerritoriesReward -= OnTerritoriesReward;
        SocketServerLink.Instance.OnRatingReward -= OnRatingReward;
        SocketServerLink.Instance.OnSpecialReward -= OnSpecialReward;
        SocketServerLink.Instance.OnWarBidReturned -= OnWarBidReturned;
        SocketServerLink.Instance.OnChangeLeague -= OnChangeLeague;
        SocketServerLink.Instance.OnSquadChangeLeague -= OnSquadChangeLeague;
        SocketServerLink.Instance.OnGiftRewardDollars -= OnGiftRewardDollars;
        SocketServerLink.Instance.OnGiftRewardCrystals -= OnGiftRewardCrystals;
        SocketServerLink.Instance.OnServerRestart -= OnServerRestart;
        SocketServerLink.Instance.OnCommanderPromotion -= OnCommanderPromotion;
        SocketServerLink.Instance.OnVIPPromotion -= OnVIPPromotion;

        StopCoroutine("CheckConnection");
    }

    /// <summary>
    /// The squad menu opens after a short delay through the coroutine below.
    /// </summary>
    public void GoToSquadMenu()
    {
        StartCoroutine("GoToSquadMenuC");
    }

    IEnumerator GoToSquadMenuC()
    {
        yield return new WaitForSeconds(0.1f);

        // These statics must be set before ShowMenu, because they select the player's own squad
        // and its squad section for the menu being opened.
        MenuSquad.squadID = SAUser.squad_id;
        MenuSquad.currentSection = MenuSquad.Sections.squad;

        MenuNavigateRequest.ShowMenu("SquadMenu");
    }

    /// <summary>
    /// The map select menu opens after half a second.
    /// </summary>
    public void GoToMapMenu()
    {
        StartCoroutine("GoToMapMenuC");
    }

    IEnumerator GoToMapMenuC()
    {
        yield return new WaitForSeconds(0.5f);

        MenuNavigateRequest.ShowMenu("MapSelectMenu");
    }
}
