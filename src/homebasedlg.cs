/*
 * Home-base shop dialog. While it is shown the game is paused, and the player can buy a revive, a
 * weapon or body upgrade, or a random timed effect, paying in gold cubes, silver coins or both. On
 * its first OnEnable the dialog registers for E_HideShowDlg_Homebase events and hides itself.
 * After that, ShowOrHideMe toggles it and sets Time.timeScale to 0 or 1. Each later showing
 * re-checks which purchases the player can afford and starts a real-time coroutine that refreshes
 * the revive countdown and the stat labels. Every purchase checks both balances, applies the
 * effect, deducts both prices and saves GData.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;



public class homebasedlg : MonoBehaviour
{

	public GameObject btnRevive;
	public GameObject RevivePrice_inGC;
	public GameObject RevivePrice_inSC;
	public GameObject ReviveTimer;

	public GameObject btnWeapon;
	public GameObject WeaponPrice_inGC;
	public GameObject WeaponPrice_inSC;

	public GameObject btnBody;
	public GameObject BodyPrice_inGC;
	public GameObject BodyPrice_inSC;

	public GameObject btnRandomEffect;
	public GameObject RandomEffectPrice_inGC;
	public GameObject RandomEffectPrice_inSC;

    public int upgradevalue_body = 10;
    public int upgradevalue_weapon = 10;

	/// <summary>
	/// Value of dorveno.game.Instance.independentTimer at which the revive cooldown ends. OnEnable
	/// and onChangeTimer compare the current timer against it.
	/// </summary>
	private float reviveUseTime = 0; //time to new revive

	/// <summary>
	/// Scratch slot for the price record currently being used. Each method reloads it with
	/// getPriceByName before reading it.
	/// </summary>
	private StaticData.prices m_tmpprice;
	/// <summary>
	/// Distinguishes the registration pass in OnEnable from the real showings that follow.
	/// </summary>
	private bool m_firstRun = true;


	public static class CoroutineUtil
	{
		/// <summary>
		/// Polls Time.realtimeSinceStartup every frame instead of using scaled time, so the wait
		/// still ends while ShowOrHideMe holds Time.timeScale at 0.
		/// </summary>
		public static IEnumerator WaitForRealSeconds(float time)
		{
			float start = Time.realtimeSinceStartup;
			
			while (Time.realtimeSinceStartup < start + time)
			{
				yield return null;
			}
		}
	}
	
    /// <summary>
    /// Calls onChangeTimer about once per real second for as long as the coroutine runs. This keeps
    /// the revive countdown moving while the game is paused.
    /// </summary>
    IEnumerator SecondTimer()
	{
		while(true)
		{
			yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1f));
			onChangeTimer();
		}
	}


	/// <summary>
	/// Set true in OnEnable and false in OnDisable, so other code can ask whether the dialog is
	/// open without holding a reference to it.
	/// </summary>
	public static bool isActive{get; set;}

	// Every button starts enabled. Start runs only after the first showing's OnEnable has checked
	// what the player can pay, so it must not enable them again.
	void Awake(){
		btnRevive.GetComponent<UnityEngine.UI.Button>().interactable = true;
		btnWeapon.GetComponent<UnityEngine.UI.Button>().interactable = true;
		btnBody.GetComponent<UnityEngine.UI.Button>().interactable = true;
		btnRandomEffect.GetComponent<UnityEngine.UI.Button>().interactable = true;
	}
	// Use this for initialization
	void Start ()
    {
		reviveUseTime = dorveno.game.Instance.independentTimer;

		// The same pattern repeats for each of the four offers: a price label is shown with its
		// amount only when that amount is above 0, and is hidden otherwise. An item priced 0 gold
		// cubes and 50 silver coins shows only the silver label, reading "50".
		m_tmpprice = dorveno.game.getPriceByName("revive");
        if (m_tmpprice.price_ingoldcube.Value > 0)
        {
            RevivePrice_inGC.SetActive(true);
            RevivePrice_inGC.GetComponentInChildren<UnityEngine.UI.Text>().text = m_tmpprice.price_ingoldcube.Value.ToString();
		}
        else
        {
            RevivePrice_inGC.SetActive(false);
		}
        if (m_tmpprice.price_insilvercoin.Value > 0)
        {
			RevivePrice_inSC.SetActive(true);
			RevivePrice_inSC.GetComponentInChildren<UnityEngine.UI.Text>().text = m_tmpprice.price_insilvercoin.Value.ToString();
		}
        else
        {
			RevivePrice_inSC.SetActive(false);
		}

		// The label shows the base value from the player record plus all upgrades bought so far,
		// followed by the next step in yellow rich text. For example, a damage of 30 with 20
		// already bought and a step of 10 reads "50 +10".
		btnWeapon.transform.FindChild ("TextUpgrade").GetComponent<UnityEngine.UI.Text> ().text = (dorveno.game.mplayer.record.damage.Value+dorveno.game.mplayer.currUpgrade_DAMAGE).ToString()+" <color=yellow>+"+upgradevalue_weapon+"</color>";

		m_tmpprice = dorveno.game.getPriceByName("upgrade_weapon");
        if (m_tmpprice.price_ingoldcube.Value > 0)
        {
			WeaponPrice_inGC.SetActive(true);
			WeaponPrice_inGC.GetComponentInChildren<UnityEngine.UI.Text>().text = m_tmpprice.price_ingoldcube.Value.ToString();
		}
        else
        {
			WeaponPrice_inGC.SetActive(false);
		}
        if (m_tmpprice.price_insilvercoin.Value > 0)
        {
			WeaponPrice_inSC.SetActive(true);
			WeaponPrice_inSC.GetComponentInChildren<UnityEngine.UI.Text>().text = m_tmpprice.price_insilvercoin.Value.ToString();
		}
        else
        {
			WeaponPrice_inSC.SetActive(false);
		}

		btnBody.transform.FindChild ("TextUpgrade").GetComponent<UnityEngine.UI.Text> ().text = (dorveno.game.mplayer.record.hardness.Value+dorveno.game.mplayer.currUpgrade_HP).ToString()+" <color=yellow>+"+upgradevalue_body+"</color>";
		
		m_tmpprice = dorveno.game.getPriceByName("upgrade_body");
        if (m_tmpprice.price_ingoldcube.Value > 0)
        {
			BodyPrice_inGC.SetActive(true);
			BodyPrice_inGC.GetComponentInChildren<UnityEngine.UI.Text>().text = m_tmpprice.price_ingoldcube.Value.ToString();
		}
        else
        {
			BodyPrice_inGC.SetActive(false);
		}
        if (m_tmpprice.price_insilvercoin.Value > 0)
        {
			BodyPrice_inSC.SetActive(true);
			BodyPrice_inSC.GetComponentInChildren<UnityEngine.UI.Text>().text = m_tmpprice.price_insilvercoin.Value.ToString();
		}
        else
        {
			BodyPrice_inSC.SetActive(false);
		}

		
		
		m_tmpprice = dorveno.game.getPriceByName("random_effect");
        if (m_tmpprice.price_ingoldcube.Value > 0)
        {
			RandomEffectPrice_inGC.SetActive(true);
			RandomEffectPrice_inGC.GetComponentInChildren<UnityEngine.UI.Text>().text = m_tmpprice.price_ingoldcube.Value.ToString();
		}
        else
        {
			RandomEffectPrice_inGC.SetActive(false);
		}
        if (m_tmpprice.price_insilvercoin.Value > 0)
        {
			RandomEffectPrice_inSC.SetActive(true);
			RandomEffectPrice_inSC.GetComponentInChildren<UnityEngine.UI.Text>().text = m_tmpprice.price_insilvercoin.Value.ToString();
		}
        else
        {
			RandomEffectPrice_inSC.SetActive(false);
		}


	}

    /// <summary>
    /// Showing the dialog freezes scaled time and hiding it resumes at normal speed. Other code
    /// that changes Time.timeScale while the dialog is open will be overridden on the next show or
    /// hide.
    /// </summary>
    void ShowOrHideMe(E_HideShowDlg_Homebase evt)
	{
        if (evt.isshow)
        {
			Time.timeScale = 0;
			this.gameObject.SetActive(true);
		}
        else
        {
			Time.timeScale = 1;
			this.gameObject.SetActive(false);
		}
	}
	
	private void OnDestroy()
	{
		// The EventManager singleton may already be gone when this object is destroyed, so the
		// listener is removed only if the instance still exists.
		if (Singleton<EventManager>.Instance != null)
		{
			Singleton<EventManager>.Instance.RemoveListener<E_HideShowDlg_Homebase>(ShowOrHideMe);
		}
	}
	void OnEnable()
	{
        isActive = true;

		// The first OnEnable only subscribes to the show and hide events and then deactivates the
		// object. The dialog therefore starts hidden and appears only when an event asks for it.
		if (m_firstRun)
		{
			m_firstRun = false;
			
			Singleton<EventManager>.Instance.AddListener<E_HideShowDlg_Homebase>(ShowOrHideMe);
            this.gameObject.SetActive (false);
		}
        else 
        {
            // Starts the real-time refresh, because scaled-time updates stop while the dialog
            // pauses the game.
            StartCoroutine (SecondTimer ());

			m_tmpprice = dorveno.game.getPriceByName("revive");

            // Revive is disabled if either balance is short. It is re-enabled only when the
            // cooldown has passed; while the cooldown is still running, the button keeps its
            // current state so that onChangeTimer can go on counting down.
            if (!dorveno.wboglobal.GData.isEnoughGoldCubes (m_tmpprice.price_ingoldcube.Value) || !dorveno.wboglobal.GData.isEnoughSilverCoins (m_tmpprice.price_insilvercoin.Value)) {
				btnRevive.GetComponent<UnityEngine.UI.Button> ().interactable = false;
			}
            else if (reviveUseTime < dorveno.game.Instance.independentTimer) {
				btnRevive.GetComponent<UnityEngine.UI.Button>().interactable = true;
			}
            else {
			}
            
			
			m_tmpprice = dorveno.game.getPriceByName("upgrade_weapon");
            if (!dorveno.wboglobal.GData.isEnoughGoldCubes (m_tmpprice.price_ingoldcube.Value) || !dorveno.wboglobal.GData.isEnoughSilverCoins (m_tmpprice.price_insilvercoin.Value)) {
				btnWeapon.GetComponent<UnityEngine.UI.Button>().interactable = false;
			}
            else {
				btnWeapon.GetComponent<UnityEngine.UI.Button>().interactable = true;
			}
			
			m_tmpprice = dorveno.game.getPriceByName("upgrade_body");
            if (!dorveno.wboglobal.GData.isEnoughGoldCubes (m_tmpprice.price_ingoldcube.Value) || !dorveno.wboglobal.GData.isEnoughSilverCoins (m_tmpprice.price_insilvercoin.Value)) {
				btnBody.GetComponent<UnityEngine.UI.Button>().interactable = false;
			}
            else {
				btnBody.GetComponent<UnityEngine.UI.Button>().interactable = true;
			}
			
			m_tmpprice = dorveno.game.getPriceByName("random_effect");
            if (!dorveno.wboglobal.GData.isEnoughGoldCubes (m_tmpprice.price_ingoldcube.Value) || !dorveno.wboglobal.GData.isEnoughSilverCoins (m_tmpprice.price_insilvercoin.Value)) 
            {
				btnRandomEffect.GetComponent<UnityEngine.UI.Button>().interactable = false;
			}
            else {
				btnRandomEffect.GetComponent<UnityEngine.UI.Button>().interactable = true;
			}
			// Resets the random-effect area to its initial state: the price is visible again and,
			// under "result", only the child named "?" is shown. This undoes what a purchase in an
			// earlier showing revealed.
			btnRandomEffect.transform.FindChild("price").gameObject.SetActive(true);
			
			GameObject go = btnRandomEffect.transform.FindChild("result").gameObject;
			for(int i=0; i<go.transform.childCount; i++)
			{
				go.transform.GetChild(i).gameObject.SetActive(false);
                if (go.transform.GetChild(i).name.Equals("?")) {
					go.transform.GetChild(i).gameObject.SetActive(true);
				}
			}
		}
		
	}
	
	void OnDisable()
	{
        isActive = false;
		StopCoroutine (SecondTimer ());

	}
	/// <summary>
	/// Last timer value that FixedUpdate acted on. It lets FixedUpdate skip onChangeTimer when
	/// independentTimer has not moved.
	/// </summary>
	float lastIndependentTimer = 0.0f;

	void FixedUpdate()
	{
        if (lastIndependentTimer != dorveno.game.Instance.independentTimer)
        {
			this.onChangeTimer ();
			lastIndependentTimer = dorveno.game.Instance.independentTimer;
        }
    }
	/// <summary>
	/// A disabled revive button is treated as cooling down. It shows the whole seconds left, and
	/// once the timer reaches reviveUseTime its price is shown again and it is re-enabled if the
	/// player can pay.
	/// </summary>
	void onChangeTimer()
	{
		if(btnRevive.GetComponent<UnityEngine.UI.Button>().interactable == false)
		{
            if (reviveUseTime > dorveno.game.Instance.independentTimer)
            {
				// The remaining time is cast to int, which truncates it: 119.7 units left are
				// displayed as "119".
				ReviveTimer.transform.GetComponentInChildren<UnityEngine.UI.Text>().text = ((int)(reviveUseTime - dorveno.game.Instance.independentTimer)).ToString();
			}
            else
            {
				m_tmpprice = dorveno.game.getPriceByName("revive");
				// When the cooldown ends, the button is enabled only if both balances still cover
				// the price. Otherwise it stays disabled and keeps being checked on every refresh.
				btnRevive.GetComponent<UnityEngine.UI.Button>().interactable = dorveno.wboglobal.GData.isEnoughGoldCubes (m_tmpprice.price_ingoldcube.Value) && dorveno.wboglobal.GData.isEnoughSilverCoins (m_tmpprice.price_insilvercoin.Value);
				ReviveTimer.SetActive(false);
				btnRevive.transform.FindChild("price").gameObject.SetActive(true);
			}
		}

		// Both stat labels are rebuilt on every refresh, so they follow changes to the player
		// record or upgrade counters made elsewhere.
		btnWeapon.transform.FindChild ("TextUpgrade").GetComponent<UnityEngine.UI.Text> ().text = (dorveno.game.mplayer.record.damage.Value+dorveno.game.mplayer.currUpgrade_DAMAGE).ToString()+" <color=yellow>+"+upgradevalue_weapon+"</color>";
		btnBody.transform.FindChild ("TextUpgrade").GetComponent<UnityEngine.UI.Text> ().text = (dorveno.game.mplayer.record.hardness.Value+dorveno.game.mplayer.currUpgrade_HP).ToString()+" <color=yellow>+"+upgradevalue_body+"</color>";
		
	}
	
	/// <summary>
	/// Does nothing when either balance is short. Otherwise it revives the player, replaces the
	/// price with the countdown, disables the button, sets a cooldown, charges both prices and
	/// saves.
	/// </summary>
	public void onbtnRevive_Click()
	{
		m_tmpprice = dorveno.game.getPriceByName("revive");
        if (dorveno.wboglobal.GData.isEnoughGoldCubes (m_tmpprice.price_ingoldcube.Value) && dorveno.wboglobal.GData.isEnoughSilverCoins (m_tmpprice.price_insilvercoin.Value)) {

			//try to buy
			
			dorveno.game.mplayer.RoleParams.Revive();	
			
			btnRevive.transform.FindChild("price").gameObject.SetActive(false);
			ReviveTimer.SetActive(true);
			
			btnRevive.GetComponent<UnityEngine.UI.Button>().interactable = false;

			// The cooldown is 120 units of independentTimer. onChangeTimer counts it down and
			// re-enables the button once it has passed.
			reviveUseTime = dorveno.game.Instance.independentTimer + 120f;

            // Both prices are deducted; one of them may be 0 when the offer is priced in a single
            // currency.
            dorveno.wboglobal.GData.RemoveGoldCubes (m_tmpprice.price_ingoldcube.Value);
            dorveno.wboglobal.GData.RemoveSilverCoins (m_tmpprice.price_insilvercoin.Value);

            // Saving right after the deduction keeps the stored balances in step with the
            // purchase.
            dorveno.wboglobal.GData.Save ();
		}
	}
	
	public void onbtnWeapon_Click()
	{	

		m_tmpprice = dorveno.game.getPriceByName("upgrade_weapon");
        if (dorveno.wboglobal.GData.isEnoughGoldCubes (m_tmpprice.price_ingoldcube.Value) && dorveno.wboglobal.GData.isEnoughSilverCoins (m_tmpprice.price_insilvercoin.Value)) 
        {
			// The damage param is read, its current and revive values are raised by the step, and
			// it is written back with SetParam. If the maximum is below the new revive value, the
			// maximum is raised to match: with 50/50/50 and a step of 10 the result is 60/60/60.
			dorveno.Param parm = dorveno.game.mplayer.RoleParams.GetParam (dorveno.EParamType.DAMAGE);
			parm.m_iVal += upgradevalue_weapon;
			parm.m_iReviveValue += upgradevalue_weapon;
            if (parm.m_iMaxVal < parm.m_iReviveValue)
            {
				parm.m_iMaxVal = parm.m_iReviveValue;
			}
			dorveno.game.mplayer.RoleParams.SetParam (dorveno.EParamType.DAMAGE, parm);

            // currUpgrade_DAMAGE adds up every purchased step. The button label and onChangeTimer
            // add it to the record's base damage.
            dorveno.game.mplayer.currUpgrade_DAMAGE += upgradevalue_weapon;

			btnWeapon.transform.FindChild ("TextUpgrade").GetComponent<UnityEngine.UI.Text> ().text = (dorveno.game.mplayer.record.damage.Value+dorveno.game.mplayer.currUpgrade_DAMAGE).ToString()+" <color=yellow>+"+upgradevalue_weapon+"</color>";



            dorveno.wboglobal.GData.RemoveGoldCubes (m_tmpprice.price_ingoldcube.Value);
            dorveno.wboglobal.GData.RemoveSilverCoins (m_tmpprice.price_insilvercoin.Value);

            dorveno.wboglobal.GData.Save ();
		}
	}
	
	public void onbtnBody_Click()
	{	

		m_tmpprice = dorveno.game.getPriceByName("upgrade_body");
        if (dorveno.wboglobal.GData.isEnoughGoldCubes (m_tmpprice.price_ingoldcube.Value) && dorveno.wboglobal.GData.isEnoughSilverCoins (m_tmpprice.price_insilvercoin.Value)) 
        {
			// Same steps as the weapon upgrade, applied to the HP param and to currUpgrade_HP with
			// upgradevalue_body.
			dorveno.Param parm = dorveno.game.mplayer.RoleParams.GetParam (dorveno.EParamType.HP);
			parm.m_iVal += upgradevalue_body;
			parm.m_iReviveValue += upgradevalue_body;
            if (parm.m_iMaxVal < parm.m_iReviveValue)
            {
				parm.m_iMaxVal = parm.m_iReviveValue;
			}
			dorveno.game.mplayer.RoleParams.SetParam (dorveno.EParamType.HP, parm);

            dorveno.game.mplayer.currUpgrade_HP += upgradevalue_body;

			btnBody.transform.FindChild ("TextUpgrade").GetComponent<UnityEngine.UI.Text> ().text = (dorveno.game.mplayer.record.hardness.Value+dorveno.game.mplayer.currUpgrade_HP).ToString()+" <color=yellow>+"+upgradevalue_body+"</color>";


            dorveno.wboglobal.GData.RemoveGoldCubes (m_tmpprice.price_ingoldcube.Value);
            dorveno.wboglobal.GData.RemoveSilverCoins (m_tmpprice.price_insilvercoin.Value);

            dorveno.wboglobal.GData.Save ();
		}
	}
	
	public void onbtnRandomEffect_Click()
	{	
		m_tmpprice = dorveno.game.getPriceByName("random_effect");
        if (dorveno.wboglobal.GData.isEnoughGoldCubes (m_tmpprice.price_ingoldcube.Value) && dorveno.wboglobal.GData.isEnoughSilverCoins (m_tmpprice.price_insilvercoin.Value)) {

        // Range with int arguments excludes the upper bound, so rnd is 0 to 5, one value per case
        // below.
        int rnd = UnityEngine.Random.Range(0, 6);
        switch (rnd)
        {
        case 0:
            dorveno.game.mplayer.AddEffect(dorveno.tankobject.Effects.DOUBLEGUN, 60f); 
            break;
        case 1:
            dorveno.game.mplayer.AddEffect(dorveno.tankobject.Effects.DOUBLEMONEY, 60f);
            break;
        case 2:
            dorveno.game.mplayer.AddEffect(dorveno.tankobject.Effects.DOUBLESPEED, 60f);
            break;
        case 3:
            dorveno.game.mplayer.AddEffect(dorveno.tankobject.Effects.DOUBLESPEEDGUN, 60f);
            break;
        case 4:
            dorveno.game.mplayer.AddEffect(dorveno.tankobject.Effects.ENEMYSLOW, 60f);
            break;
        case 5:
            // The revive effect is added with a duration of 0, while the other five effects last
            // 60.
            dorveno.game.mplayer.AddEffect(dorveno.tankobject.Effects.REVIVE, 0f);
            break;
        }


            dorveno.wboglobal.GData.RemoveGoldCubes (m_tmpprice.price_ingoldcube.Value);
            dorveno.wboglobal.GData.RemoveSilverCoins (m_tmpprice.price_insilvercoin.Value);

            dorveno.wboglobal.GData.Save ();
			
			// After a purchase the button stays disabled for the rest of this showing. Only the
			// next OnEnable re-evaluates it.
			btnRandomEffect.GetComponent<UnityEngine.UI.Button>().interactable = false;
			btnRandomEffect.transform.FindChild("price").gameObject.SetActive(false);
			
			
			GameObject go = btnRandomEffect.transform.FindChild("result").gameObject;
			go.SetActive (true);
			
			// Hides every child of "result" and then shows only the one whose name matches the
			// rolled effect. For example, rnd 4 leaves only "enemyslow" visible.
			for(int i=0; i<go.transform.childCount; i++)
			{
				go.transform.GetChild(i).gameObject.SetActive(false);
				switch(rnd)
				{
				case 0:
                    if (go.transform.GetChild(i).name.Equals("goublegun")) {
						go.transform.GetChild(i).gameObject.SetActive(true);
					}
					break;
				case 1:
                    if (go.transform.GetChild(i).name.Equals("goublemoney")) {
						go.transform.GetChild(i).gameObject.SetActive(true);
					}
					break;
				case 2:
                    if (go.transform.GetChild(i).name.Equals("goublespeed")) {
						go.transform.GetChild(i).gameObject.SetActive(true);
					}
					break;
				case 3:
                    if (go.transform.GetChild(i).name.Equals("goublespeedgun")) {
						go.transform.GetChild(i).gameObject.SetActive(true);
					}
					break;
				case 4:
                    if (go.transform.GetChild(i).name.Equals("enemyslow")) {
						go.transform.GetChild(i).gameObject.SetActive(true);
					}
					break;
				case 5:
                    if (go.transform.GetChild(i).name.Equals("revive")) {
						go.transform.GetChild(i).gameObject.SetActive(true);
					}
					break;
				}
			}
			
			
		}
	}
	
	
}
