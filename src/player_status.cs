/*
 * Drives the player's HUD: name, HP label and slider, a low-HP warning, a directional hit flash
 * and a heartbeat sound. Awake subscribes to damage, death and battle-item messages, which
 * OnDestroy removes; each handler copies the new health and calls RefreshUI, which sets the slider
 * to current over max and toggles the warning at the warringRate ratio.
 */
using UnityEngine;

public class player_status : MonoBehaviour {

    private Plane[] planes;

    private UISlider   sliderHP;

    private UILabel    labelHP;
    private UILabel    labelPlayerName;
    private TweenAlpha tween;
    public  GameObject hitEffect;

    float heroMaxHP;
    float heroCurHP;
    string heroName;

    GameObject objHPWarring;

    object warningObj;



    public  void Show(bool bShow)
    {
        this.gameObject.SetActive(bShow);
    }
	void Awake()
    {
        sliderHP       = transform.Find("slider_HP").GetComponent<UISlider>();
        labelHP        = transform.Find("slider_HP/label_HP").GetComponent<UILabel>();
        labelPlayerName = transform.Find("label_playername").GetComponent<UILabel>();
        objHPWarring = UIHelper.Child(this.transform,"hpwarrning").gameObject;
        tween = hitEffect.GetComponent<TweenAlpha>();
        Messenger.AddListener<Agent, AgentActionInjury>("MSG_PLAYER_DAMAGE", onMSG_PLAYER_DAMAGE);
        Messenger.AddListener<Agent, AgentActionDeath>("MSG_PLAYER_DEATH", onMSG_PLAYER_DEATH);
        Messenger.AddListener<Agent>("MSG_BATTLEITEM_USE", OnBattleItemUse);
    }
    void OnDestroy()
    {
        Messenger.RemoveListener<Agent, AgentActionInjury>("MSG_PLAYER_DAMAGE", onMSG_PLAYER_DAMAGE);
        Messenger.RemoveListener<Agent, AgentActionDeath>("MSG_PLAYER_DEATH", onMSG_PLAYER_DEATH);
        Messenger.RemoveListener<Agent>("MSG_BATTLEITEM_USE", OnBattleItemUse);
    }
    /// <summary>
    ///  设置血量
    /// </summary>
    /// <param name="curHp"></param>
    /// <param name="maxHP"></param>
    public void Init(float curHp,int maxHp,string name)
    {
        heroCurHP = curHp;
        heroMaxHP = maxHp;
        heroName = name;
        RefreshUI();
    }
    public void RefreshUI()
    {
        labelPlayerName.text = heroName;
        labelHP.text = heroCurHP.ToString();
        sliderHP.value = heroCurHP / heroMaxHP;
        // Example: 15 of 100 gives 0.15, at or under 0.2, so the warning turns on; the activeSelf
        // checks call SetActive only when the state changes.
        float hpRate = heroCurHP / heroMaxHP;
        if (hpRate <= warringRate && objHPWarring.activeSelf == false)
        {
            objHPWarring.SetActive(true);
        }
        else if (hpRate > warringRate && objHPWarring.activeSelf)
        {
                objHPWarring.SetActive(false);
        }
    }

    void OnBattleItemUse(Agent player)
    {
        // Health is truncated to an int, so 12.7 shows as 12.
        heroCurHP = (int)player.BlackBoard.Health;
        RefreshUI();
    }

    public void onMSG_PLAYER_DEATH(Agent player, AgentActionDeath info)
    {
        heroCurHP = 0;
        RefreshUI();
        // RefreshUI turns the warning on at 0 HP, so it is switched off again afterwards.
        objHPWarring.SetActive(false);
    }

    public void  onMSG_PLAYER_DAMAGE(Agent player,AgentActionInjury info)
    {
        heroCurHP = (int)player.BlackBoard.Health;
        RefreshUI();
        EffectShow(player, info);
    }

    public void EffectShow(Agent player, AgentActionInjury info)
    {
        if (player.IsAlive == false)
            return;
        if (BattleMgr.Ins.uiBattle == null)
            return;
        Agent attacker = info.Attacker;
        // The direction to the attacker is flattened to the horizontal plane before LookRotation.
        Vector3 dir = attacker.Position - player.Position;
        dir.y = 0;
        Quaternion rota = Quaternion.LookRotation(dir);

        hitEffect.SetActive(true);
        // The angle is player yaw minus attacker-direction yaw minus the flash's current z, so the
        // turn lands on the target angle instead of adding to the last one: yaw 90, direction 0
        // and z 0 turn it 90 degrees around the sight.
        hitEffect.transform.RotateAround(BattleMgr.Ins.uiBattle.Sight.transform.localPosition, BattleMgr.Ins.uiBattle.Sight.transform.forward, player.Transform.rotation.eulerAngles.y - rota.eulerAngles.y - hitEffect.transform.rotation.eulerAngles.z);

        // Resetting first replays the fade on every hit, even mid-fade.
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    public bool IsVisibleFrom(Bounds bounds, Camera camera)
    {
        planes = GeometryUtility.CalculateFrustumPlanes(camera);
        return GeometryUtility.TestPlanesAABB(planes, bounds);
    }

    float warTime = 0;
   
    float warringRate = 0.2f;


    void Update()
    {
        // warTime is the earliest next beat, pushed one second ahead, so the clip plays at most
        // once per second while the warning shows.
        if(objHPWarring && objHPWarring.activeSelf && warTime <= Time.time)
        {
            warTime = Time.time + 1f;
            SoundMgr.Instance.PlayClip("fight_heart");
        }
    }

}
