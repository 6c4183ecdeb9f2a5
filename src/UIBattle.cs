/*
 * Drives the battle HUD for one player. Awake finds its widgets by child path, and Register hooks
 * up button clicks, Messenger messages and static events; OnDestroy unhooks most of these again.
 * Nothing per-frame runs until SetBlackBoard supplies the player's AgentBlackBoard. After that,
 * Update steers the objective arrow, starts the new-enemy close-up, runs the idle auto reload and
 * shows the targeted enemy's bar and the reload progress. FixedUpdate places the off-screen enemy
 * markers, follows the escort route and keeps the boss bar current. The MSG_BATTLEUI_INITED
 * message runs InitStatus, which fits the layout to the level type, and the shared EnableAutoFire
 * cvar is read and written by the auto-fire toggle, weapon changes and the close-up sequence.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 战场界面
/// </summary> 
public class UIBattle : UIBase
{
	public UITask taskPanel;
	public Rocker RockerMove;
	public Rocker BtnFire;
	public UIButton BtnReload;
	public UIButton BtnChangeGun;
	public weapon_select Weapon_Selection;
	public UIDefSwitch View_Toggle;
	public TimeCount timeCount;
	/// <summary>
	/// Awake overwrites this field and the next two by child path, so any value set in the
	/// Inspector does not survive.
	/// </summary>
	public player_status PlayerStatus;
	public MuzzleSight Sight;
	public UIReload Reload;

	//线路条
	public GameObject prompt1;

	//运输机血条
	public UIPrompt prompt2;

	//押运车血条
	public UIBloodItem bloodCar;

	//新敌人出现
	public Branch branch;

	//胜利
	public UISprite success;

	//失败
	public UISprite fail;

	//游戏无尽提示
	public GameObject EndlessHint;

	//Boss血条
	public BloodBoss bossBlood;

	/// <summary>
	/// World position the objective arrow points at. AddLevelTargetPoint sets it from the first
	/// target, then UpdateDirect moves it each frame to the first unfinished target; UpdateDirect
	/// stops early while it is the zero vector.
	/// </summary>
	public Vector3 Aim { get; set; }

	//目标提示
	public UITargetTip targetTip;
	//目标完成提示
	public UITargetFinish targetFinish;
	//目标对话框
	public UITargetDialogue targetDialogue;

	//击杀数量达成
	public UIKillNumberForWin killNumberForWin;

	public GameObject btnSetting;
	public GameObject taskGo;

	//目标
	public UILabel lblLevelTarget;

	//血条
	public UIPanel blood;

	public GameObject objInputWidget;

	//战斗连接
	public UIPanel Combo;

	//手雷
	public GameObject Boom;

	//瞄准镜
	public GameObject Sniper;

	//载具大枪
	public GameObject VehiclerBigGun;

	//载具小枪
	public GameObject VehiclerSmallGun;

	public GameObject HUDRoot;

	public UILabel endlessEnemyHint;

	public GameObject BtnEnterVehicler;

	public GameObject BtnExitVehicler;

	public GameObject hint;

	//基线模式下，右侧散开两个背包
	[HideInInspector]
	public GameObject m_switchBag;
	[HideInInspector]
	public GameObject m_bag2;
	[HideInInspector]
	public GameObject m_bag1;

	/// <summary>
	/// Toggle found at child view_option; its state mirrors the EnableAutoFire cvar, and changes go
	/// to OnAutoFireSwitch.
	/// </summary>
	private UIDefSwitch AutoFireSwitch;

	#region Sight相关变量
	/// <summary>
	/// Player blackboard supplied through SetBlackBoard; most per-frame and per-player methods
	/// return or depend on it being set.
	/// </summary>
	[HideInInspector]
	public AgentBlackBoard m_BlackBoard;

	private PlayerAttr playerAttr;

	/// <summary>
	/// Enemy whose first appearance IsNewBranch recorded; UpdateBranch starts the close-up once it
	/// is on screen, and OnBranchFinish clears it.
	/// </summary>
	private Agent VisibleBranch;

	/// <summary>
	/// Close-up config for VisibleBranch, passed to AppearLensMgr.ShowLens when the close-up
	/// starts.
	/// </summary>
	private EnemyCloseup VisibleEnemyCloseConfig;


	#endregion

	#region NormalEffect
	//前方已被锁定高亮框，杀气趋势
	private GameObject frame;

	//危险预警
	private GameObject danger;

	//方向指示器
	private GameObject direct;

	//医疗数量
	private UILabel itemMedical;

	//方向箭头，到目标点的距离
	private UILabel directLabel;

	//手雷数量
	private UILabel itemBombNumLabel;

	//最高记录
	public UILabel highScore;

	//上次记录
	public UILabel lastScore;

	//现金
	public GameObject gold;

	//宝藏
	public GameObject treasure;

	[HideInInspector]
	public GameObject m_highest_score;

	[HideInInspector]
	public GameObject m_waveBG;

	//最高记录title
	public UILabel highTitle;

	//波数
	public UILabel endlessWave;

	//下一波刷新时间
	public UILabel endlessTime;

	//任务小图标
	private UIButton BtnShowTask;

	private UISprite arrowTask;

	/// <summary>
	/// Position tween on the task panel; HideTask plays it forward or back, and Register rotates
	/// arrowTask by 180 degrees each time it finishes.
	/// </summary>
	private TweenPosition tp;
	#endregion

	#region Sniper

	//狙击成UI相关
	private GameObject SniperClose;

	private GameObject SniperZoom;

	private int index;

	public GameObject add;

	public GameObject del;

	public GameObject value;

	public GameObject Tadd;

	public GameObject Tdel;

	public GameObject Tvalue;

	/// <summary>
	/// Static, so this and the other static tuning values below are shared by every UIBattle; it is
	/// stepped by 0.05 per click.
	/// </summary>
	public static float Tscope;

	public GameObject Ladd;

	public GameObject Ldel;

	public GameObject Lvalue;

	/// <summary>
	/// ClickAdd raises it without limit, and ClickDel never takes it below 1.
	/// </summary>
	public static int MaxSpeed = 1;

	/// <summary>
	/// ClickLAdd and ClickLDel keep it within 0 to 2.
	/// </summary>
	public static int LerpValue = 1;

	public GameObject Smoothadd;

	public GameObject Smoothdel;

	public GameObject SmoothLabel;


	public GameObject Lineadd;

	public GameObject Linedel;

	public GameObject LineLabel;


	/// <summary>
	/// ClickSmoothDel stops lowering it once it reaches 0.
	/// </summary>
	public static int SmoothValue = 1;

	/// <summary>
	/// Stepped by 0.1 per click; ClickLineDel lowers it only while it is above 0.
	/// </summary>
	public static float LineValue = 1;

	#endregion


	// ReSharper disable once InconsistentNaming
	public GameObject btnBomb;

	// ReSharper disable once InconsistentNaming
	public GameObject btnCure;
	[HideInInspector]
	public GameObject sprite_timeBG;

	private UIFullScreenEfx fullScreenEfx;

	/// <summary>
	/// Input-panel buttons gathered in Awake; UIfresh hides and restores them around vehicle mode.
	/// </summary>
	private readonly List<UIButton> inputPanelBtn = new List<UIButton>();

	//陷阱进度条
	public UIReadLine loadingBar;

	public UISprite m_RockerFireCcsp;

	/// <summary>
	/// Set when the close-up starts, so UpdateBranch starts it only once per recorded enemy;
	/// OnBranchFinish clears it.
	/// </summary>
	private bool IsBranchFinish = false;

	/// <summary>
	/// Close-up entry read in IsNewBranch to fill the branch panel's name and description labels.
	/// </summary>
	private EnemyCloseup ABranch;

	private UISprite dangerBg;

	private UISprite dangerSp;

	/// <summary>
	/// Fade tween for the danger overlay. It is created the first time all warnings clear, and
	/// later clears restart it instead of building a new one.
	/// </summary>
	private DG.Tweening.Tweener tweener;

	/// <summary>
	/// True until prompt2.InitPath has run once in FixedUpdate.
	/// </summary>
	private bool init = true;

	/// <summary>
	/// The second escort stop is watched only after the first one has triggered; see PlaySound.
	/// </summary>
	private bool playSoundSecond = false;

	/// <summary>
	/// Distance from patrol point 0 to the first stay point, computed on first use; 0 means it has
	/// not been computed yet.
	/// </summary>
	private float dis1 = 0;

	private float dis2 = 0;

	/// <summary>
	/// Last whole-metre distance written to directLabel, so the label text is rebuilt only when
	/// that integer changes; -1 forces the first write.
	/// </summary>
	private int directLen = -1;

	/// <summary>
	/// Objective switches the arrow walks through in order, built by InitLevelTargetArrow.
	/// </summary>
	private List<BaseSwitch> targetArrowList;

	/// <summary>
	/// Weapon type of the current gun. WeaponDataUp compares it with m_LastWeaponType, which starts
	/// at 0, and runs its setup only when the type changes.
	/// </summary>
	[HideInInspector]
	public int m_CurWeaponType;

	[HideInInspector]
	public int m_LastWeaponType;

	/// <summary>
	/// Cached body mesh hidden while the scope UI is open; GetGebo finds it on first use.
	/// </summary>
	private GameObject m_gebo;

	/// <summary>
	/// True while a reload is shown, so the closing step in UpdateReloading runs once after the
	/// reload ends. Because it starts as true, that step also runs on the first idle frame.
	/// </summary>
	[HideInInspector]
	public bool bReloadProj = true;
	//reload bar是否全部走完

	private float m_AutoMagazineTime;

	private bool once = true;

	private bool LastAutoFire = false;

	private float[] times = new float[] { 2f, 1f, 1.5f };

	private int LastWeaponID = -1;

	/// <summary>
	/// PlaySound clears this once both escort stops have been reached, and FixedUpdate then stops
	/// calling PlaySound.
	/// </summary>
	private bool isUse = true;

	/// <summary>
	/// True while the first escort stop is still pending.
	/// </summary>
	private bool playSoundFirst = true;

	/// <summary>
	/// Pool of cloned skull markers, matched by index with SkullsTween; UpdateSkulls grows it and
	/// reuses its entries.
	/// </summary>
	private List<GameObject> Skulls = new List<GameObject>();

	private List<TweenAlpha> SkullsTween = new List<TweenAlpha>();

	/// <summary>
	/// Ids of active early-warning zones. An id entered twice is stored twice, and each exit
	/// removes one copy.
	/// </summary>
	private List<int> earlyWarnings = new List<int>();

	[HideInInspector]
	public bool m_IsSniperUi = true;

	/// <summary>
	/// The player's chosen auto-fire state, kept apart from the cvar because weapons of type 4 and
	/// 99 force the cvar off.
	/// </summary>
	private bool m_AutomaticAttack = true;
    /// <summary>
    /// Idle seconds before AutoMagazine may reload; WeaponDataUp sets it to the gun's reloadTime.
    /// </summary>
    private float m_AutoMagazineCd = 3f;

    /// <summary>
    /// Ammo count below which the idle reload happens; WeaponDataUp sets it to magazineSize times
    /// reloadSize.
    /// </summary>
    private float m_AutoAmmoInClip = 10f;

    /// <summary>
    /// Each lookup uses a fixed child path, so renaming or moving a child in the prefab breaks the
    /// matching field. Register runs last because it subscribes through the objects found here.
    /// </summary>
    void Awake()
    {
        base.Awake();
        PlayerStatus = UIHelper.SubComponentGet<player_status>(transform, "player_status");
        Sight = UIHelper.SubComponentGet<MuzzleSight>(transform, "muzzle_sight");
        Reload = UIHelper.SubComponentGet<UIReload>(transform, "reload");
        success = UIHelper.SubComponentGet<UISprite>(transform, "sprMissionSuccess");
        fail = UIHelper.SubComponentGet<UISprite>(transform, "sprMissionDefeat");
        HUDRoot = UIHelper.Child(transform, "hud_root").gameObject;
        AutoFireSwitch = UIHelper.SubComponentGet<UIDefSwitch>(transform, "view_option");
        btnSetting = transform.Find("btn_setting").gameObject;
        fullScreenEfx = GetComponentInChildren<UIFullScreenEfx>();
        BtnFire = UIHelper.SubComponentGet<Rocker>(transform, "RockerFire");
        lblLevelTarget = UIHelper.SubComponentGet<UILabel>(transform, "LevelTarget");
        taskGo = transform.Find("task").gameObject;
        RockerMove = UIHelper.SubComponentGet<Rocker>(transform, "RockerMove");
        objInputWidget = UIHelper.Child(transform, "inputpanel").gameObject;
        Weapon_Selection = UIHelper.SubComponentGet<weapon_select>(transform, "weapon");
        EndlessHint = UIHelper.Child(transform, "OtherEffect/hint").gameObject;
        endlessEnemyHint = UIHelper.SubComponentGet<UILabel>(transform, "OtherEffect/left_enemys/Label");
        highScore = UIHelper.SubComponentGet<UILabel>(transform, "OtherEffect/highest_score/Label");
        highTitle = UIHelper.SubComponentGet<UILabel>(transform, "OtherEffect/highest_score/title");
        lastScore = UIHelper.SubComponentGet<UILabel>(transform, "OtherEffect/last_score/Label");
        endlessWave = UIHelper.SubComponentGet<UILabel>(transform, "OtherEffect/waveBG/wave");
        endlessTime = UIHelper.SubComponentGet<UILabel>(transform, "OtherEffect/waveBG/time");
        m_highest_score = UIHelper.ChildObj(transform, "OtherEffect/highest_score");
        m_waveBG = UIHelper.ChildObj(transform, "OtherEffect/waveBG");

        BtnReload = UIHelper.SubComponentGet<UIButton>(transform, "inputpanel/btn_reload");
        BtnChangeGun = UIHelper.SubComponentGet<UIButton>(transform, "inputpanel/btn_change");
        BtnEnterVehicler = UIHelper.Child(transform, "inputpanel/btn_enter").gameObject;
        BtnExitVehicler = UIHelper.Child(transform, "inputpanel/btn_exit").gameObject;
        itemBombNumLabel = UIHelper.SubComponentGet<UILabel>(transform, "inputpanel/btn_bomb/Label");
        itemMedical = UIHelper.SubComponentGet<UILabel>(transform, "inputpanel/btn_props2/Label");
        btnBomb = transform.Find("inputpanel/btn_bomb").gameObject;
        btnCure = transform.Find("inputpanel/btn_props2").gameObject;
        m_switchBag = UIHelper.ChildObj(transform, "inputpanel/SwitchBag");
        m_bag2 = UIHelper.ChildObj(transform, "inputpanel/SwitchBag/1");
        m_bag1 = UIHelper.ChildObj(transform, "inputpanel/SwitchBag/0");
        // Collects only buttons that are active when Awake runs. UIfresh hides those of this set
        // still shown and restores exactly those.
        for (int i = 0; i < objInputWidget.transform.childCount; i++)
        {
            if (objInputWidget.transform.GetChild(i).gameObject.activeSelf && objInputWidget.transform.GetChild(i).GetComponent<UIButton>())
            {
                inputPanelBtn.Add(objInputWidget.transform.GetChild(i).GetComponent<UIButton>());
            }
        }

        //UI实体红绿条
        prompt1 = UIHelper.Child(transform, "DefendEffect/prompt1").gameObject;
        prompt2 = UIHelper.SubComponentGet<UIPrompt>(transform, "DefendEffect/prompt2");
        bloodCar = UIHelper.SubComponentGet<UIBloodItem>(transform, "DefendEffect/blood_item_car");
        gold = UIHelper.Child(transform, "DefendEffect/gold").gameObject;
        treasure = UIHelper.Child(transform, "DefendEffect/treasure").gameObject;
        //出现新的敌人
        branch = UIHelper.SubComponentGet<Branch>(transform, "NormalEffect/NewBranch");
        bossBlood = UIHelper.SubComponentGet<BloodBoss>(transform, "NormalEffect/blood_item_boss");
        //怪物血条
        blood = UIHelper.SubComponentGet<UIPanel>(transform, "NormalEffect/blood_item");
        Combo = UIHelper.SubComponentGet<UIPanel>(transform, "NormalEffect/combo");
        hint = UIHelper.Child(transform, "NormalEffect/skull").gameObject;
        //敌方血条框框
        frame = transform.Find("NormalEffect/frame").gameObject;
        //危险预警相关设置
        danger = transform.Find("NormalEffect/danger").gameObject;

        direct = transform.Find("NormalEffect/direct").gameObject;
        directLabel = direct.GetComponentInChildren<UILabel>();
        //进度条
        loadingBar = transform.Find("NormalEffect/loading_bar").GetComponent<UIReadLine>();
        //手雷
        Boom = UIHelper.Child(transform, "NormalEffect/boom").gameObject;
        Sniper = UIHelper.Child(transform, "NormalEffect/Sniper").gameObject;
        SniperClose = UIHelper.Child(transform, "NormalEffect/Sniper/btn_close").gameObject;
        SniperZoom = UIHelper.Child(transform, "NormalEffect/Sniper/btn_multiple").gameObject;

        VehiclerBigGun = UIHelper.Child(transform, "muzzle_sight/tank").gameObject;
        VehiclerSmallGun = UIHelper.Child(transform, "muzzle_sight/tank2").gameObject;
        arrowTask = UIHelper.SubComponentGet<UISprite>(transform, "task/anchor/btn_task/Sprite");
        taskPanel = UIHelper.SubComponentGet<UITask>(transform, "task/anchor/taskMajor");
        tp = taskPanel.GetComponent<TweenPosition>();
        BtnShowTask = UIHelper.SubComponentGet<UIButton>(transform, "task/anchor/btn_task");

        //目标提示
        targetTip = UIHelper.SubComponentGet<UITargetTip>(transform, "TargetPanel/tip");
        //目标完成
        targetFinish = UIHelper.SubComponentGet<UITargetFinish>(transform, "TargetPanel/finish");
        //目标对话框
        targetDialogue = UIHelper.SubComponentGet<UITargetDialogue>(transform, "TargetPanel/dialogue");

        //剩余敌人数量消除达成
        killNumberForWin = transform.Find("WinConditionPanel/KillNumber").GetComponent<UIKillNumberForWin>();

        timeCount = UIHelper.SubComponentGet<TimeCount>(transform, "sprite_timeBG/timecount");
        sprite_timeBG = UIHelper.ChildObj(transform, "sprite_timeBG");

        m_RockerFireCcsp = UIHelper.SubComponentGet<UISprite>(transform, "RockerFire/Bg/Center/Ccsp");
        Register();
    }

    /// <summary>
    /// Hooks clicks on this panel's own children, Messenger listeners and static events. OnDestroy
    /// removes the static-event hooks and the Messenger listeners it lists.
    /// </summary>
    void Register()
    {
        // Assigning with = replaces any click handler already on the reload button, whereas the
        // bag buttons below use += and add to theirs.
        UIEventListener.Get(BtnReload.gameObject).onClick = Magazine;
        UIHelper.AddClickCallbackSelf(BtnChangeGun.transform, ChangeGun);
        UIHelper.AddClickCallback(transform, "inputpanel/btn_jump", PlayerControlsMobile.Jump);
        UIHelper.AddClickCallbackSelf(btnCure.transform, UseItem);
        UIHelper.AddClickCallbackSelf(btnBomb.transform, UseItem);

        UIEventListener.Get(m_bag2.gameObject).onClick += ResponseSwitchBag;
        UIEventListener.Get(m_bag1.gameObject).onClick += ResponseSwitchBag;
        UIHelper.AddClickCallbackSelf(BtnShowTask.transform, HideTask);
        
        //任务列表展开收起的旋转角度设置
        tp.AddOnFinished(() => arrowTask.transform.Rotate(0, 0, 180));

        UIHelper.AddClickCallback(transform, "btn_setting", OnClickSetting);
        //载具操作
        UIEventListener.Get(BtnEnterVehicler).onClick = OnEnterVehicler;
        UIEventListener.Get(BtnExitVehicler).onClick = OnExitVehicler;

        //狙击成UI相关
        UIEventListener.Get(SniperClose).onClick = CloseSniper;
        UIEventListener.Get(SniperZoom).onClick = ChangeFOVAngle;
        // Puts the toggle in the current EnableAutoFire state and sends later changes to
        // OnAutoFireSwitch.
        AutoFireSwitch.SetState(CVar.GetSafeCvar("EnableAutoFire", true).Boolean, OnAutoFireSwitch);

        // InitStatus reads m_BlackBoard, so SetBlackBoard must have been called before this
        // message is broadcast.
        Messenger.AddListener("MSG_BATTLEUI_INITED", InitStatus);
        Messenger.AddListener<Agent>("MSG_BATTLEITEM_USE", OnBattleItemUse);

        Messenger.AddListener<bool, int>("MSG_EARLYWARNING_ISENTER", ShowDanger);
        Messenger.AddListener<Agent>("MSG_ENEMY_BORN", IsNewBranch);
        Messenger.AddListener<Agent>("MSG_PLAYER_REALIVE", OnPlayerRelive);
        Messenger.AddListener<bool>("MSG_AUTOFIRE_CONTROL", OnSetAutoFire);
        Messenger.AddListener<UIEfxType, float>("MSG_PLAY_UI_FULLSCREEN_EFX", OnFullScreenEfx);
        Messenger.AddListener("MSG_DATA_UPDATE", OnBuyGoods);
        Messenger.AddListener<TrapTrigger.TrapMSGData>("MSG_TRAP_PROGRESS", OnTrapProgress);
        Messenger.AddListener("MSG_WEAPON_DATA_UPDATE", WeaponDataUp);

        //事件注册 移动
        Rocker.RockerEvent += PlayerControlsMobile.OnRockerEvent;
        Weapon_Selection.OnChangeGun += PlayerControlsMobile.OnChangeWeapon;
        // When a close-up lens finishes, the branch panel is shown; its Finish event then ends the
        // sequence in OnBranchFinish.
        AppearLensMgr.toFinishCall += branch.Show;
        Branch.Finish += OnBranchFinish;
    }

    /// <summary>
    /// Fills the item counts at once. The weapon refresh needs the blackboard, so it is skipped
    /// when SetBlackBoard has not run yet and left to the MSG_WEAPON_DATA_UPDATE message.
    /// </summary>
    void Start()
    {
        base.Start();
        OnBuyGoods();

        if (m_BlackBoard != null)
        {//更新射击类型
            WeaponDataUp();
        }
    }

    void OnDestroy()
    {
        base.OnDestroy();
        Messenger.RemoveListener("MSG_BATTLEUI_INITED", InitStatus);
        Messenger.RemoveListener<Agent>("MSG_BATTLEITEM_USE", OnBattleItemUse);
        Messenger.RemoveListener<bool, int>("MSG_EARLYWARNING_ISENTER", ShowDanger);
        Messenger.RemoveListener<Agent>("MSG_ENEMY_BORN", IsNewBranch);
        Messenger.RemoveListener<Agent>("MSG_PLAYER_REALIVE", OnPlayerRelive);
        Messenger.RemoveListener<bool>("MSG_AUTOFIRE_CONTROL", OnSetAutoFire);
        Messenger.RemoveListener("MSG_DATA_UPDATE", OnBuyGoods);
        Messenger.RemoveListener<TrapTrigger.TrapMSGData>("MSG_TRAP_PROGRESS", OnTrapProgress);
        Messenger.RemoveListener("MSG_WEAPON_DATA_UPDATE", WeaponDataUp);

        //事件注册 移动
        Rocker.RockerEvent -= PlayerControlsMobile.OnRockerEvent;
        Weapon_Selection.OnChangeGun -= PlayerControlsMobile.OnChangeWeapon;
        AppearLensMgr.toFinishCall -= branch.Show;
        Branch.Finish -= OnBranchFinish;
        earlyWarnings.Clear();
        // The danger fade is kept alive for restarts, so it is killed with the panel.
        if (tweener != null)
        {
            tweener.Kill();
            tweener = null;
        }
        // Stops the escape countdown chain; UpEscapeTime also returns when this handle is null.
        if (upEscapeTime != null && Timer.Instance != null)
        {
            Timer.Instance.Remove(upEscapeTime);
            upEscapeTime = null;
        }
    }

    #region override
    /// <summary>
    /// Does nothing until SetBlackBoard has run. Each frame it steers the objective arrow, checks
    /// for a pending close-up and runs the idle auto reload. It then shows the bar and frame of the
    /// blackboard's DangerousEnemy and tints the sight red, or hides them and tints it white.
    /// </summary>
    void Update()
    {
        if (m_BlackBoard == null)
        {
            return;
        }

        UpdateDirect();
        UpdateBranch();
        AutoMagazine();

        //顶部血条ui
        //该攻击的角色没有模型时返回
        if (m_BlackBoard.DangerousEnemy != null && m_BlackBoard.DangerousEnemy.BlackBoard.ModelData == null)
        {
            // The bar is skipped, but the reload still updates.
            UpdateReloading();
            Weapon_Selection.CanChange = m_BlackBoard.Owner.WeaponComponent.CanChangeWeapon();
            return;
        }
        // An enemy with boss value 1 is handled like having no target, so its bar and frame stay
        // hidden.
        if (m_BlackBoard.DangerousEnemy != null &&
            m_BlackBoard.DangerousEnemy.BlackBoard.ModelData.EAttr.boss != 1)

        {
            var enemy = m_BlackBoard.DangerousEnemy;
            // The bar is shown first, but SetBloodScale may hide it again depending on the enemy's
            // boss value; when SetBloodScale returns early, the bar stays shown.
            blood.Show();
            frame.SetActive(true);
            SetBloodScale(enemy);
            ShowFrame(enemy);
            Sight.SetColor(Color.red);
        }
        else
        {
            if (blood != null)
                blood.Hide();
            if (frame != null)
                frame.SetActive(false);
            Sight.SetColor(Color.white);
        }

        //更新装弹
        UpdateReloading();
        Weapon_Selection.CanChange = m_BlackBoard.Owner.WeaponComponent.CanChangeWeapon();
    }

    /// <summary>
    /// Updates the skull markers. In guard levels it then follows the level's current owner along
    /// its route when that owner is a good-team tank, and finally keeps the boss bar matched to
    /// BattleMgr's boss.
    /// </summary>
    public void FixedUpdate()
    {
        UpdateSkulls();

        if (LevelSys.Instance.GetCurOwner() != null && LevelSys.Instance.GetLevelType() == LevelType.Level_Guard_Type)
        {
            var agent = LevelSys.Instance.GetCurOwner() as AgentOther;
            // The route UI runs only while prompt2 is visible and the tank has stay points.
            if (agent != null &&
                agent.Team == TeamType.Good && agent.AgentType == EAgentType.Tank &&
                agent.BlackBoard.StayPoints.Count != 0 && prompt2.gameObject.activeSelf)
            {
                //判断运输机到达第一个停靠点
                if (init)
                {
                    // Reads stay points 0 and 1, so the route needs at least two.
                    prompt2.InitPath(agent.BlackBoard.PatrolPoint, agent.BlackBoard.StayPoints[0], agent.BlackBoard.StayPoints[1]);
                    init = false;
                }
                prompt2.RefreshUI(agent);
            }
            // agent may be null here; PlaySound returns at once in that case.
            if (isUse)
                PlaySound(agent);
        }

		// Boss独占UI
		if (BattleMgr.Ins.GetBoss() != null)
		{
			// Name and maximum hp are set only when the bar first becomes active; after that only
			// the health is refreshed, every fixed step.
			if (!bossBlood.gameObject.activeSelf)
			{
				bossBlood.gameObject.SetActive(true);
				var eAttr = BattleMgr.Ins.GetBoss().BlackBoard.ModelData.EAttr;
				bossBlood.SetBossBlood(eAttr.name, 5, eAttr.hp);
			}
			bossBlood.Refresh(BattleMgr.Ins.GetBoss().BlackBoard.Health);
		}
		else
		{
			bossBlood.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// Needs m_BlackBoard. It rebuilds the player status, turns off the score and wave panels, then
    /// turns on the widgets each level type uses; a level type with an empty case keeps the default
    /// layout.
    /// </summary>
    void InitStatus()
    {
        playerAttr = m_BlackBoard.ModelData.PAttr;
        PlayerStatus.Init(m_BlackBoard.Health, (int)m_BlackBoard.BaseSetup.MaxHealth, playerAttr.heroName);

        if (BattleMgr.Ins.GetBoss() != null)
        {
			var eAttr = BattleMgr.Ins.GetBoss().BlackBoard.ModelData.EAttr;
			bossBlood.SetBossBlood(eAttr.name, 5, eAttr.hp);
            bossBlood.gameObject.SetActive(true);
        }

        m_highest_score.SetActive(false);
        m_waveBG.SetActive(false);
        switch (LevelSys.Instance.GetLevelType())
        {
            case LevelType.Level_Field_Type:
                break;
				
            case LevelType.Level_Normal_Type:
                break;

            // Endless mode swaps the task, timer and target widgets for the score, wave, gold and
            // treasure widgets, and clears the gold text.
            case LevelType.Level_Endless_Type:
                taskPanel.transform.parent.gameObject.SetActive(false);
                highScore.transform.parent.gameObject.SetActive(true);
                lastScore.transform.parent.gameObject.SetActive(true);
                timeCount.transform.parent.gameObject.SetActive(false);
                endlessTime.transform.parent.gameObject.SetActive(true);
                lblLevelTarget.gameObject.SetActive(false);
                gold.GetComponentInChildren<UILabel>().text = string.Empty;
                gold.SetActive(true);
                treasure.SetActive(true);      
                break;

            case LevelType.Level_Guard_Type:
                prompt1.gameObject.SetActive(true);
                gold.SetActive(true);
                break;

            case LevelType.Level_PVP_Type:
                break;

            case LevelType.Level_Treasure_Type:
                break;

            case LevelType.Level_Melee_type:
                break;

            case LevelType.Level_Boss_type:
				taskPanel.transform.parent.gameObject.SetActive(false);
                lblLevelTarget.gameObject.SetActive(false);
                break;

            case LevelType.Level_GunKing_type:
                break;

            case LevelType.Level_Weapon_Master:
                BtnChangeGun.gameObject.SetActive(false);
                break;

            case LevelType.Level_Team_Type:
                break;
            
            // Escape mode shows the score and wave panels for survivor, airdrop and revive info,
            // fetches its drop and escape components and starts the countdown chain through
            // UpEscapeTime.
            case LevelType.Level_Escape_Type:
                BtnChangeGun.gameObject.SetActive(false);
                taskPanel.transform.parent.gameObject.SetActive(false);
                lblLevelTarget.gameObject.SetActive(false);

                m_highest_score.SetActive(true);
                m_waveBG.SetActive(true);
                sprite_timeBG.SetActive(false);

                m_drop = LevelSys.Instance.GetPlayMode().GetComponent<BattleDropComp>(ModeComponentType.COMP_BATTLEFIELD_DROP);
                m_escape = LevelSys.Instance.GetPlayMode().GetComponent<EscapeComp>(ModeComponentType.COMP_ESCAPE);

                // UpEscapeTime returns while this handle is null, so the handle stored here keeps
                // the chain going.
                upEscapeTime = Timer.Instance.Add(0, 1, UpEscapeTime);
                UpEscapeData();
                break;
            default:
                break;
        }

        UpWeaponBag();
        InitLevelTargetArrow();

		btnBomb.SetActive(LevelSys.Instance.CanUseGrenades());
		btnCure.SetActive(LevelSys.Instance.CanUseCure());

		// m_bag1 shows while bag B_No2 is equipped and m_bag2 while B_No1 is, so at most one of
		// the two is visible.
		m_bag1.SetActive(GunMgr.Instance.m_curEquipBag == GunMgr.BackpackId.B_No2);
		m_bag2.SetActive(GunMgr.Instance.m_curEquipBag == GunMgr.BackpackId.B_No1);
		//开启了第二个背包，那么久显示可切换按钮
		string desc;
		// The switch appears only when the level type allows switching bags and the second bag is
		// unlocked.
		m_switchBag.gameObject.SetActive(GunMgr.Instance.isSwitchBackpack(LevelSys.Instance.GetLevelType()) && GunMgr.Instance.isDdeblockingBackpack(GunMgr.BackpackId.B_No2, out desc));
	}

    /// <summary>
    /// Builds the arrow targets from the current victory condition and sets the target text.
    /// Kill-specific-enemy and trigger-finish conditions point the arrow at the level's trigger
    /// switches, a kill-count condition shows the kill counter instead, and any other case leaves
    /// the arrow hidden.
    /// </summary>
    void InitLevelTargetArrow()
    {
	    var levelDataAttr = LevelSys.Instance.GetCurLevelAttr();
        targetArrowList = new List<BaseSwitch>();
        direct.SetActive(false);
        lblLevelTarget.text = levelDataAttr.levelTrigger;

        CustomVictoryComp comp = LevelSys.Instance.GetPlayMode().GetComponent<CustomVictoryComp>(ModeComponentType.COMP_VICTORY);
        if (comp != null)
        {
            switch (comp.GetCurCondition().id)
            {
                case VictoryConditionType.KillApointEnemy:
                case VictoryConditionType.TriggerFinish:
                {
	                AddLevelTargetPoint(levelDataAttr.triggerID);
                    break;
                }
                case VictoryConditionType.KillEnemyNumber:
                {
                    killNumberForWin.gameObject.SetActive(true);
                    int needKillNumber = 0;
                    // If the parse fails, needKillNumber stays 0 and the target is set to 0 kills.
                    int.TryParse(comp.GetCurCondition().param[0], out needKillNumber);
                    killNumberForWin.SetNeedKillNumber(needKillNumber);
                    break;
                }
            }
        }
        else
        {
            direct.SetActive(false);
        }
    }

    /// <summary>
    /// Parses a comma-separated id list; for example, "3,7" yields switches 3 and 7 in that order.
    /// Ids with no switch are skipped, and the arrow shows only if at least one switch was found.
    /// Int32.Parse throws on an entry that is not a number.
    /// </summary>
    void AddLevelTargetPoint(string points)
    {
	    if (!String.IsNullOrEmpty(points))
	    {
		    string[] pointsNums = points.Split(',');
		    for (int i = 0; i < pointsNums.Length; i++)
		    {
			    BaseSwitch trigger = LevelSwitchMgr.Instance.GetLevelSwitchByID(Int32.Parse(pointsNums[i]));
			    if (trigger != null)
			    {
				    targetArrowList.Add(trigger);
			    }
		    }

		    if (targetArrowList.Count > 0)
		    {
			    direct.SetActive(true);
			    Aim = targetArrowList[0].transform.position;
		    }
	    }
	    else
	    {
		    direct.SetActive(false);
	    }
    }
    #endregion

	private void Magazine(GameObject go)
	{
		PlayerControlsMobile.OnReload(go);
	}

	private void UseItem(GameObject go)
	{
		PlayerControlsMobile.UseItem(go);
	}

	private void ChangeGun(GameObject go)
	{
		Weapon_Selection.ChangeNext();
	}

	public void OnEnterVehicler(GameObject go)
	{
		//点击音效
		SoundMgr.Instance.PlayClip("Click");
		Messenger.Broadcast("MSG_DRIVE_VEHICLER", true);
	}

	public void OnExitVehicler(GameObject go)
	{
		Messenger.Broadcast("MSG_DRIVE_VEHICLER", false);
	}

	/// <summary>
	/// Toggles the task panel by its position: at local x -202 the tween plays forward, and
	/// anywhere else it plays back.
	/// </summary>
	private void HideTask(GameObject go)
	{
		if (tp.transform.localPosition.x == -202)
		{
			tp.PlayForward();
		}
		else
		{
			tp.PlayReverse();
		}
	}
	private void OnClickSetting(GameObject go)
	{
		UISettingMgr.Instance.LoadUI();
	}
	void CloseSniper(GameObject obj)
	{
		CloseSniper(false);
	}

	void ChangeFOVAngle(GameObject obj)
	{

	}

	/// <summary>
	/// The clicked object's name, 0 or 1 under SwitchBag, is parsed and cast to a BackpackId. On a
	/// successful swap, the weapon bar is rebuilt and the first equipped weapon is re-equipped; the
	/// bag buttons are refreshed either way.
	/// </summary>
	void ResponseSwitchBag(GameObject go)
	{
		if (GunMgr.Instance.ReplaceBackpack((GunMgr.BackpackId)int.Parse(go.name)))
		{
			UpWeaponBag();
			//更新所有武器，除了当前手持武器。此武器保留玩家在原来背包打光的子弹数
			PlayerControlsMobile.OnChangeWeapon(GunMgr.Instance.GetEquipWeaponByIndex(0));
		}

		m_bag1.SetActive(GunMgr.Instance.m_curEquipBag == GunMgr.BackpackId.B_No2);
		m_bag2.SetActive(GunMgr.Instance.m_curEquipBag == GunMgr.BackpackId.B_No1);
	}

	/// <summary>
	/// Tuning buttons: each one steps a static value and writes it to its label through the
	/// matching show method.
	/// </summary>
	void ClickAdd(GameObject go)
	{
		MaxSpeed ++;
		showSpeed();
	}

	void ClickDel(GameObject go)
	{
		if (MaxSpeed > 1)
		{
			MaxSpeed --;
			showSpeed();
		}
	}

	/// <summary>
	/// The lower bound only checks that the value is above 0 before subtracting 0.05.
	/// </summary>
	void ClickTAdd(GameObject go)
	{
		Tscope += 0.05f;
		showTScord();
	}

	void ClickTDel(GameObject go)
	{
		if (Tscope > 0)
		{
			Tscope -= 0.05f;
			showTScord();
		}
	}

	void ClickLAdd(GameObject go)
	{
		if (LerpValue < 2)
		{
			LerpValue ++;
			showLerp();
		}
	}

	void ClickLDel(GameObject go)
	{
		if (LerpValue > 0)
		{
			LerpValue --;
			showLerp();
		}
	}

	void ClickSmoothAdd(GameObject go)
	{
		SmoothValue ++;
		showSmooth();
	}

	void ClickSmoothDel(GameObject go)
	{
		if (SmoothValue > 0)
		{
			SmoothValue --;
			showSmooth();
		}
	}

	void ClickLineAdd(GameObject go)
	{
		LineValue += 0.1f;
		showLine();
	}

	void ClickLineDel(GameObject go)
	{
		if (LineValue > 0)
		{
			LineValue -= 0.1f;
			showLine();
		}
	}

	/// <summary>
	/// Pushes live gun data into the weapon bar and, when the weapon type changes, resets the
	/// idle-reload timing and the fire-button layout. For example, magazineSize 30 and reloadSize
	/// 0.5 give a threshold of 15, so an idle reload happens below 15 rounds. Types 4 and 99 hide
	/// the auto-fire toggle and force the cvar off.
	/// </summary>
	void WeaponDataUp()
	{
		Weapon_Selection.RefershRealTimeGunData(m_BlackBoard.GunData);
		m_CurWeaponType = m_BlackBoard.GunData.WeaponConfig.weaponType;
		if(m_LastWeaponType != m_CurWeaponType)
		{
			// A sniper or launcher forced the cvar off, so the choice is read only when leaving
			// another type.
			bool fromForcedOff = m_LastWeaponType == 4 || m_LastWeaponType == 99;
			m_AutoMagazineCd = m_BlackBoard.GunData.WeaponConfig.reloadTime;
			m_AutoAmmoInClip = m_BlackBoard.GunData.curAttr.magazineSize * m_BlackBoard.GunData.WeaponConfig.reloadSize;
			m_LastWeaponType = m_CurWeaponType;
            //狙击枪
            if (m_CurWeaponType == 4)
            {
                if (!fromForcedOff)
                    m_AutomaticAttack = CVar.GetSafeCvar("EnableAutoFire", true).Boolean;
                UIAutoFireSwitchs("kaijing", true, false, false, false);
            }
            //发射器
            else if (m_CurWeaponType == 99)
            {
	            if (!fromForcedOff)
	                m_AutomaticAttack = CVar.GetSafeCvar("EnableAutoFire", true).Boolean;
                UIAutoFireSwitchs("shoulei", true, false, false, false);   
            }
            else
            {
                // The fire button is visible only when auto fire is off; the toggle is always
                // shown and reflects m_AutomaticAttack.
                UIAutoFireSwitchs("kaihuo1_1", !m_AutomaticAttack, m_AutomaticAttack, true ,m_AutomaticAttack);
            }
        }
    }

	/// <summary>
	/// Toggle callback: stores the choice and reapplies the normal-weapon layout, which also writes
	/// the cvar.
	/// </summary>
	private void OnAutoFireSwitch(bool isOn)
	{
		m_AutomaticAttack = isOn;
		UIAutoFireSwitchs("kaihuo1_1", !isOn, isOn, true, isOn);
	}

	/// <summary>
	/// 设置UI界面信息
	/// </summary>
	/// <param name="BtnFireImg"></param> BtnFire AtlasName
	/// <param name="isBtnFire"></param> BtnFire 是否显示
	/// <param name="isAutoFire"></param> AutoFireSwitch 是否显示
	/// <param name="isBtnAutoFire"></param> AutoFireSwitch 是否启用
	/// <param name="EnableAutoFire"></param> 是否开启自动射击
	private void UIAutoFireSwitchs(string BtnFireImg, bool isBtnFire, bool isAutoFire, bool isBtnAutoFire, bool EnableAutoFire)
	{
		BtnFire.SetCenterSp(BtnFireImg);
		BtnFire.gameObject.SetActive(isBtnFire);
		AutoFireSwitch.SetOnOff(isAutoFire);
		AutoFireSwitch.gameObject.SetActive(isBtnAutoFire);
		// Every reader of EnableAutoFire sees this write, including UIfresh and the value
		// UpdateBranch saves before a close-up.
		CVar.GetSafeCvar("EnableAutoFire", true).Boolean = EnableAutoFire;
	}

	/// <summary>
	/// Treasure traps never touch the bar. A success hides it. Otherwise the bar appears, follows
	/// passTime against allTime while the player stays, and hides on an early exit, for example
	/// when leaving at 2 of 5 seconds.
	/// </summary>
	private void OnTrapProgress(TrapTrigger.TrapMSGData data)
	{
        if (data.trapType != TrapTrigger.ETrapType.Treasure)
        {
            if (data.isSuccess)
            {
                loadingBar.gameObject.SetActive(false);
            }
            else if ((loadingBar != null) && (data != null))
            {
                if (!loadingBar.gameObject.activeSelf)
                {
                    loadingBar.gameObject.SetActive(true);
                }
                if (data.trapEvent == TrapTrigger.ETrapEvent.Stay)
                {
                    loadingBar.SetTime(data.passTime, data.allTime);
                }
                else if (data.trapEvent == TrapTrigger.ETrapEvent.Exit && data.passTime < data.allTime)
                {
                    loadingBar.gameObject.SetActive(false);
                }
            }
        }
    }

	/// <summary>
	/// When the owner revives, the status panel is rebuilt from the blackboard's health and max
	/// health.
	/// </summary>
	private void OnPlayerRelive(Agent agent)
	{
		if (agent.IsOwner)
		{
			playerAttr = m_BlackBoard.ModelData.PAttr;
			PlayerStatus.Init(m_BlackBoard.Health, (int)m_BlackBoard.BaseSetup.MaxHealth, playerAttr.heroName);
		}
	}

	//新敌人出现
	private void IsNewBranch(Agent agent)
	{
        // Only an enemy listed in BranchDic, alive, and whose lens state is still 0 qualifies.
        // Setting the state to 1 means each enemy id starts the close-up at most once. The agent
        // is kept for UpdateBranch, and the panel labels are filled now.
        var attr = agent.BlackBoard.ModelData.EAttr;
        if (BattleMgr.Ins.BranchDic != null && BattleMgr.Ins.BranchDic.ContainsKey(attr.id) && agent.IsAlive &&
            AppearLensMgr.Instance.GetEeneyLensState(attr.id) == 0)
		{
            AppearLensMgr.Instance.SetEeneyLensState(attr.id, 1);
            ABranch = BattleMgr.Ins.BranchDic[attr.id];
			VisibleBranch = agent;
            VisibleEnemyCloseConfig = BattleMgr.Ins.BranchDic[attr.id];
			branch.transform.Find("info/info2/content").GetComponent<UILabel>().text = ABranch.enemyDesc;
			branch.transform.Find("info/info1/content").GetComponent<UILabel>().text = ABranch.name;
		}
	}

	//危险预警
	private void ShowDanger(bool isEnter, int earlyWarningId)
	{
		// Adds on enter and removes one copy on exit, so overlapping zones keep the warning up
		// until the last one is left.
		if(isEnter)
		{
			earlyWarnings.Add(earlyWarningId);
		}
		else if(earlyWarnings.Contains(earlyWarningId))
		{
			earlyWarnings.Remove(earlyWarningId);
		}

		// While any warning is active, the overlay is solid white. The first time, only the
		// sprites are looked up; later, the running fade is paused and the colors are reset.
		if(earlyWarnings.Count > 0)
		{
			danger.SetActive(true);

			//当没有实例化颜色爆闪时
			if(dangerBg == null)
			{
				dangerBg = danger.GetComponent<UISprite>();
				dangerSp = danger.transform.GetChild(0).GetComponent<UISprite>();
			}
			else
			{
				if(tweener != null)
				{
					tweener.Pause();
				}

				dangerBg.color = Color.white;
				dangerSp.color = Color.white;
			}
		}
		else
		{
			//当颜色爆闪已实例化并且处于激活状态时,将初始状态重启动
			if(tweener != null)
			{
                // The danger object is never deactivated here. When all warnings clear, it fades
                // from white to alpha 0 over one second, and a kept tween is restarted with its
                // start color reset to white.
                tweener.ChangeStartValue(Color.white, -1).Restart(true);
			} 
			else
			{
				//获取当前颜色
				Color myColor = Color.white;
				
				//对颜色爆闪赋值
				tweener = DOTween.ToAlpha(()=> myColor, x=> myColor = x, 0, 1).OnUpdate(()=> {
					
					// The tween animates only the local copy myColor, so both sprites are set from
					// it on every step.
					dangerBg.color = myColor;
					dangerSp.color = myColor;
					
				}).SetAutoKill(false);
			}
		}
	}

	//更新我方购买的物品数量
	public void OnBuyGoods()
	{
	    // Escape levels read the battle-only item counts, and other levels the inventory counts.
	    // Item 1002 feeds the bomb label and 1001 the medical label, and zero is shown as a plain
	    // 0.
	    int itemMedicalNum;
	    int itemBombNum;
        //逃生的特殊道具数量
	    if (LevelSys.Instance.GetLevelType() == LevelType.Level_Escape_Type)
	    {
	        itemBombNum = ItemMgr.Instance.GetBattleItemNum(1002);
	        itemMedicalNum = ItemMgr.Instance.GetBattleItemNum(1001);
	    }
        else
	    {
	        itemBombNum = ItemMgr.Instance.GetItemNum(1002);
	        itemMedicalNum = ItemMgr.Instance.GetItemNum(1001);
        }

	    itemMedical.text = itemMedicalNum != 0 ? UIHelper.Num(itemMedicalNum) : "0";
		itemBombNumLabel.text = itemBombNum != 0 ? UIHelper.Num(itemBombNum) : "0";
	}

	/// <summary>
	/// Only the owner's item use refreshes the counts.
	/// </summary>
	private void OnBattleItemUse(Agent agent)
	{
		if (agent.IsOwner)
		{
			OnBuyGoods();
		}
	}

	/// <summary>
	/// Unlike UIAutoFireSwitchs, this changes only the toggle and the fire button and leaves the
	/// cvar alone.
	/// </summary>
	private void OnSetAutoFire(bool isOn)
	{
		AutoFireSwitch.SetOnOff(isOn);
		BtnFire.gameObject.SetActive(!isOn);
	}

	private void OnFullScreenEfx(UIEfxType type, float time)
	{
		if (fullScreenEfx != null)
		{
			fullScreenEfx.ShowEfx(type,time);
		}
	}

	/// <summary>
	/// Undoes what UpdateBranch did when the close-up began. It reattaches the move stick, clears
	/// the enemy's bRealiving flag, resumes all AI, restores the saved auto-fire value and brings
	/// the sight back.
	/// </summary>
	private void OnBranchFinish()
	{
		Rocker.RockerEvent += PlayerControlsMobile.OnRockerEvent;
		VisibleBranch.BlackBoard.bRealiving = false;
		AppearLensMgr.Instance.FinishLens();
		IsBranchFinish = false;
		VisibleBranch = null;
		VisibleEnemyCloseConfig = null;
		AISystem.Instance.ResumeAllAI();
		CVar.GetSafeCvar("EnableAutoFire", true).Boolean = LastAutoFire;
		Sight.Show();
		Sight.gameObject.SetActive(true);
	}

	/// <summary>
	/// 武器背包
	/// </summary>
	void UpWeaponBag()
	{
		Weapon_Selection.UpWeaponBag();
	}

	/// <summary>
	/// 持续更新装弹状态
	/// </summary>
	void UpdateReloading()
	{
		// Remaining reload time is ReloadEndTime minus the time since level load. While it is 0 or
		// more, the progress bar is fed that time with the gun's reloadSpeed and the sight stays
		// hidden.
		if(m_BlackBoard.ReloadEndTime - Time.timeSinceLevelLoad >= 0)
		{
			Reload.UpdatePro(m_BlackBoard.ReloadEndTime - Time.timeSinceLevelLoad, m_BlackBoard.GunData.curAttr.reloadSpeed);
			Sight.Hide();
			Weapon_Selection.CanChange = false;
			bReloadProj = true;
		}
		else if(bReloadProj)
		{
			// Runs once after each reload: clearing the flag makes later idle frames skip closing
			// the bar again.
			bReloadProj = false;
			Reload.Close();
			Sight.Show();
		}
	}

	/// <summary>
	/// Holding the trigger keeps the timer at zero, so a reload is considered only after
	/// m_AutoMagazineCd seconds without firing (3 by default), and only if the clip holds fewer
	/// rounds than m_AutoAmmoInClip. The timer restarts after each check, whether or not it
	/// reloads. Type 4 guns skip this entirely.
	/// </summary>
	void AutoMagazine()
    {
		//根据枪支类型，狙击枪不能自动换子弹
		if (m_BlackBoard.GunData != null &&
			m_BlackBoard.GunData.WeaponConfig != null &&
			m_BlackBoard.GunData.WeaponConfig.weaponType == 4)
			return;

		//是否触发下一次换子弹开始计算
		m_AutoMagazineTime += Time.deltaTime;
		if (m_BlackBoard.Desires.WeaponTriggerOn)
			m_AutoMagazineTime = 0;
		
		if (m_AutoMagazineTime >= m_AutoMagazineCd)
		{
			m_AutoMagazineTime = 0;
			if (m_BlackBoard.GunData.AmmoInClip < m_AutoAmmoInClip)
				PlayerControlsMobile.OnReload(null);
        }
    }

	/// <summary>
	/// When a recorded enemy first becomes visible to the main camera, starts the close-up. It
	/// pauses all AI, saves and clears auto fire, detaches the move stick from the player, hides
	/// the sight and hands the enemy to AppearLensMgr. OnBranchFinish reverses each step.
	/// </summary>
	private void UpdateBranch()
	{
		//瞄准镜关闭重启
		if (VisibleBranch != null &&
		    !IsBranchFinish && PlayerStatus.IsVisibleFrom(VisibleBranch.Bounds, GameCamera.Instance.MainCamera))
		{//把AI和主角都停了
			AISystem.Instance.PauseAllAI();
			IsBranchFinish = true;
//瞄准镜新增变化		
			LastAutoFire = CVar.GetSafeCvar("EnableAutoFire", true).Boolean;
			CVar.GetSafeCvar("EnableAutoFire", true).Boolean = false;
			Sight.gameObject.SetActive(false);
			Rocker.RockerEvent -= PlayerControlsMobile.OnRockerEvent;
			VisibleBranch.BlackBoard.bRealiving = true;
			AppearLensMgr.Instance.ShowLens(VisibleBranch.GameObject, VisibleEnemyCloseConfig);

			Sight.Hide();
		}
	}

    //指引方向改变
	private void UpdateDirect()
	{
	    // Aims at the first unfinished switch in list order and hides the arrow once the last one
	    // is finished. Distance is truncated to whole metres, so 12.8 becomes "12m", and the label
	    // is rebuilt only when that number changes.
	    if (!direct.activeSelf)
		    return;

	    for (int i = 0; i < targetArrowList.Count; i++)
	    {
		    if (!targetArrowList[i].IsFinish())
		    {
			    Aim = targetArrowList[i].transform.position;
			    break;
		    }
	    }
	    
	    if (targetArrowList[targetArrowList.Count - 1].IsFinish())
	    {
		    direct.SetActive(false);
	    }
	    
	    if (Aim == Vector3.zero)
	    {
		    return;
	    }

	    //方向指引的距离
	    var dist = (int) Vector3.Distance(m_BlackBoard.Owner.Position, Aim);
		if (dist != directLen)
		{
			directLen = dist;
			directLabel.text = ConstStringTable.GetNumIntern(dist) + "m";
		}

		//刷新方向箭头
		Vector3 dla = Aim - m_BlackBoard.Owner.Position;
		// Height is dropped so the arrow shows only the horizontal bearing.
		dla.y = 0;
		Quaternion rotationD = Quaternion.LookRotation(dla);
		// Subtracting the arrow's current z angle makes the turn move its roll to the owner's yaw
		// minus the target bearing, instead of adding to the previous frame's turn.
		direct.transform.RotateAround(Sight.transform.localPosition, Sight.transform.forward,
			m_BlackBoard.Owner.Transform.rotation.eulerAngles.y - rotationD.eulerAngles.y - direct.transform.rotation.eulerAngles.z);
	}

    //运输机行驶时的音效
	private void PlaySound(AgentOther tramcar)
	{
		// Plays the tank's first Use sound and starts a gold count-up when the tank gets within 3%
		// of a route length of each stay point in turn. For example, if the first stay point is
		// 200 units from patrol point 0, the first trigger happens inside 6 units. The first stop
		// counts the gold from 0 to 250, and the second from 250 to 500.
		if (tramcar == null)
			return;

        if (playSoundFirst)
		{
			//运输机离第一个停靠点的距离
			float dis = Vector3.Distance(tramcar.Position, tramcar.BlackBoard.PatrolPoint[tramcar.BlackBoard.StayPoints[0]]);

			//第一个点的距离
			if(dis1 == 0)
				dis1 = Vector3.Distance(tramcar.BlackBoard.PatrolPoint[0], tramcar.BlackBoard.PatrolPoint[tramcar.BlackBoard.StayPoints[0]]);
			if (dis / dis1 < 0.03f)
			{
				//尽量播特殊音效，若无，则播通用音效
				tramcar.SoundPlay(tramcar.SoundSetup.Use[0]);
				playSoundFirst = false;
				playSoundSecond = true;
				StartCoroutine(playGoldAddAnim(0, 250));
			}
		}

		if (playSoundSecond)
		{
			//运输机离第二个的距离
			float dis = Vector3.Distance(tramcar.Position, tramcar.BlackBoard.PatrolPoint[tramcar.BlackBoard.StayPoints[1]]);

            //第二个点的距离
		    if(dis2 == 0)
		        dis2 = Vector3.Distance(tramcar.BlackBoard.PatrolPoint[0], tramcar.BlackBoard.PatrolPoint[tramcar.BlackBoard.StayPoints[1]]);

		    if (dis / dis2 < 0.03f)
			{
				//尽量播特殊音效，若无，则播通用音效
				tramcar.SoundPlay(tramcar.SoundSetup.Use[0]);
				playSoundSecond = false;
				StartCoroutine(playGoldAddAnim(250, 500));
			}
		}

		if (!playSoundFirst && !playSoundSecond)
		{
			isUse = false;
		}
    }

	/// <summary>
	/// Runs for about 2 seconds of frames and writes the count padded to four digits. For example,
	/// 0 to 250 at 3 per frame reaches 249 after 83 frames, clamps to 250 on the next and shows
	/// "0250".
	/// </summary>
	IEnumerator playGoldAddAnim(int fromCount, int toCount)
	{
		int goldCount = fromCount;
		var timer = 2f;
		while (timer > 0f)
		{
			timer -= Time.deltaTime;
			if (goldCount <= toCount)
			{
				// A span under 300 steps by 3 per frame, otherwise by 5; the count is clamped to
				// toCount and the coroutine still runs its full 2 seconds.
				if (toCount - fromCount < 300)
				{
					goldCount += 3;
				}
				else
				{
					goldCount += 5;
				}

				if (goldCount >= toCount)
				{
					goldCount = toCount;
				}

				gold.GetComponentInChildren<UILabel>().text = goldCount.ToString("D4");
			}

			yield return null;
		}
	}

	/// <summary>
	/// Keeps enemies the main camera cannot see that are within 10 units (squared distance under
	/// 100). If more than five remain, sorts them nearest first and drops the rest, so seven
	/// candidates leave the five closest.
	/// </summary>
	List<Agent> GetAimEnemys(List<Agent> list)
	{
		List<Agent> agents = new List<Agent>();

		for(int i = 0; i< list.Count; i++)
		{
			if(!PlayerStatus.IsVisibleFrom(list[i].Bounds, GameCamera.Instance.MainCamera))
			{
				if ((list[i].Position - m_BlackBoard.Owner.Position).sqrMagnitude < 100)
				{
					agents.Add(list[i]);
				}
			}
		}

		if(agents.Count > 5)
		{
			agents.Sort(CompareEnemyDis);
			agents.RemoveRange(5, agents.Count - 5);
		}

		return agents;
	}

	/// <summary>
	/// Orders agents by squared distance to the owner, nearest first, which avoids a square root.
	/// </summary>
	int CompareEnemyDis(Agent left, Agent right)
	{
		Vector3 Aim1 = left.Position - m_BlackBoard.Owner.Position;
		Vector3 Aim2 = right.Position - m_BlackBoard.Owner.Position;

		if (Aim1.sqrMagnitude > Aim2.sqrMagnitude)
		{
			return 1;
		}
		else if(Aim1.sqrMagnitude == Aim2.sqrMagnitude)
		{
			return 0;
		}
		
		return -1;
	} 


	/// <summary>
	/// Returns the first of the owner's body meshes whose name ends in gebo, or null if none does.
	/// </summary>
	GameObject GetGebo()
	{
		for (int i = 0; i < m_BlackBoard.Owner.BodySkinnerMeshs.Length; i++)
		{
			if (m_BlackBoard.Owner.BodySkinnerMeshs[i].name.EndsWith("gebo"))
			{
				return m_BlackBoard.Owner.BodySkinnerMeshs[i].gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Runs only outside PVP, team, weapon-master and escape levels, and only while any NPC is
	/// alive. Each enemy from GetAimEnemys gets a skull clone of hint, turned toward it around the
	/// sight. Its alpha tween starts at 1 minus distance/10, for example 0.6 at 4 units.
	/// </summary>
	private void UpdateSkulls()
	{
		if (LevelSys.Instance.GetLevelType() != LevelType.Level_PVP_Type &&
            LevelSys.Instance.GetLevelType() != LevelType.Level_Team_Type &&
            LevelSys.Instance.GetLevelType() != LevelType.Level_Weapon_Master &&
            LevelSys.Instance.GetLevelType() != LevelType.Level_Escape_Type &&
            LevelSys.Instance.GetAllAliveNPC().Count != 0)
		{
			var enemys = GetAimEnemys(LevelSys.Instance.GetAllEnemysUnObj());
			if(enemys.Count > 0) 
			{
				if(Skulls.Count < enemys.Count)
				{
					for(var i = 0; i < enemys.Count; i++)
					{
						// Clones sit beside hint and take its local transform; the pool only
						// grows, and markers are reused by index afterwards.
						var skull = Instantiate(hint);
						skull.transform.parent = hint.transform.parent;
						skull.transform.localScale = Vector3.one;
						skull.transform.localRotation = hint.transform.localRotation;
						skull.transform.localPosition = hint.transform.localPosition;
						Skulls.Add(skull);
						SkullsTween.Add(skull.GetComponent<TweenAlpha>());
					}
				}
				for(var j = 0; j < enemys.Count; j++)
				{
					Vector3 toEnemy = (enemys[j].Position - m_BlackBoard.Owner.Position);
					SkullsTween[j].from = 1 - toEnemy.magnitude / 10;
					toEnemy.y = 0;
					Quaternion rotation = Quaternion.LookRotation(toEnemy);

					Skulls[j].SetActive(true);
					// Same angle rule as the objective arrow in UpdateDirect, plus 180 degrees.
					Skulls[j].transform.RotateAround(Sight.transform.localPosition, Sight.transform.forward,
							m_BlackBoard.Owner.Transform.rotation.eulerAngles.y - rotation.eulerAngles.y - Skulls[j].transform.rotation.eulerAngles.z + 180);
					SkullsTween[j].ResetToBeginning();
					SkullsTween[j].PlayForward();
				}
			}
		}
	}
	#region Sniper
	/// <summary>
	/// Shows the scope overlay and hides the sight, body mesh and hand. The field of view is
	/// divided by the gun's diffuseRatio, so a default FOV of 60 with a ratio of 4 gives 15.
	/// </summary>
	public void SniperUI()
	{
		Sniper.SetActive(true);
		Sight.Hide();
		BtnFire.SetCenterSp("kaihuo1_1");

		if(m_gebo == null) m_gebo = GetGebo();
		m_gebo.SetActive(false);
		m_BlackBoard.Owner.WeaponComponent.hand.gameObject.SetActive(false);
		
		float diffuseRatio = m_BlackBoard.GunData.curAttr.diffuseRatio;
		float fl_FOV = GameCamera.Instance.DefaultFOV;
		GameCamera.Instance.SetFov(fl_FOV / diffuseRatio, 200f);	
	}

	public void SniperContinueUI()
	{
        SniperUI();
	}

	/// <summary>
	/// Reverses SniperUI and restores the default FOV. With isFr true, it also fires and re-equips
	/// the current gun in the fire callback; the close button passes false.
	/// </summary>
	public void CloseSniper(bool isFr = true)
	{
		Sniper.SetActive(false);
		Sight.Show();
		if (m_gebo == null) m_gebo = GetGebo();
		m_gebo.SetActive(true);
		m_BlackBoard.Owner.WeaponComponent.hand.gameObject.SetActive(true);
		if(isFr) PlayerControlsMobile.Fire(()=> PlayerControlsMobile.OnChangeWeapon(m_BlackBoard.GunData));
		GameCamera.Instance.SetFov(GameCamera.Instance.DefaultFOV);
		BtnFire.SetCenterSp("kaijing");
	}
	#endregion
	
	/// <summary>
	/// PVP levels never show the frame. Otherwise the frame follows the enemy's bound centre,
	/// mapped into the UI camera's world space with z flattened to 0.
	/// </summary>
	void ShowFrame(Agent enemy)
	{
		if(LevelSys.Instance != null && LevelSys.Instance.GetLevelType() == LevelType.Level_PVP_Type)
		{	
			if(frame.activeSelf) frame.SetActive(false);
			return;
		}
		
		if(enemy == null)
		{
		    return;
		}

		Vector3 m_GuidePosition = WorldToScreenPosition(enemy.BoundCenter);
		m_GuidePosition.z = 0;
		frame.transform.position = m_GuidePosition;
	}

	/// <summary>
	/// Missing model data and enemies with a PAttr leave the bar untouched. Otherwise the bar is
	/// filled with health against the enemy's hp, named from the PVP match data in PVP levels and
	/// left unnamed elsewhere. It is placed one unit above the bound centre and kept shown only
	/// when boss is -1.
	/// </summary>
	void SetBloodScale(Agent enemy)
	{
		if (enemy.BlackBoard.ModelData == null)
		{
			LuaInterface.Debugger.Log(enemy.name + " :UserModelData is NULL!");
			return;
		}

		if (blood == null || enemy.BlackBoard.ModelData.PAttr != null)
		{
			return;
		}

		var uiBlood = blood.GetComponent<UIBloodItem>();
		var attr = enemy.BlackBoard.ModelData.EAttr;
		Vector3 gPosition = Vector3.zero;

		if (uiBlood == null || attr == null)
		{
			return;
		}

		if (LevelSys.Instance != null && LevelSys.Instance.GetLevelType() == LevelType.Level_PVP_Type)
		{
			PVPEnemyMgrComp manager = LevelSys.Instance.GetPlayMode().GetComponent(ModeComponentType.COMP_ENEMYMGR) as PVPEnemyMgrComp;
			if (manager != null)
			{
				uiBlood.Init(manager.GetMatchData(enemy).name, enemy.BlackBoard.Health, attr.hp);
				gPosition = WorldToScreenPosition(enemy.BoundCenter + Vector3.up);
			}
		}
		else
		{
			uiBlood.Init(string.Empty, enemy.BlackBoard.Health, attr.hp);
			gPosition = WorldToScreenPosition(enemy.BoundCenter + Vector3.up);
		}

		gPosition.z = 0;
		blood.transform.position = gPosition;

		if (attr.boss == -1)
		{
			blood.Show();
		}
		else
		{
			blood.Hide();
		}
	}

	void showSpeed()
	{
		// The string holds no format items, so string.Format returns the number text unchanged;
		// the other show methods work the same way.
		value.GetComponent<UILabel>().text = string.Format(MaxSpeed.ToString());
	}

	void showTScord()
	{
		Tvalue.GetComponent<UILabel>().text = string.Format(Tscope.ToString());
	}

	void showLerp()
	{
		Lvalue.GetComponent<UILabel>().text = string.Format(LerpValue.ToString());
	}

	void showSmooth()
	{
		SmoothLabel.GetComponent<UILabel>().text = string.Format(SmoothValue.ToString());
	}

	void showLine()
	{
		LineLabel.GetComponent<UILabel>().text = string.Format(LineValue.ToString());
	}

	/// <summary>
	/// Projects a world point to screen pixels with Camera.main, then back into the NGUI camera's
	/// world space so widgets can sit over it. Callers set z to 0 afterwards.
	/// </summary>
	public Vector3 WorldToScreenPosition(Vector3 position)
	{
		return UICamera.mainCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(position));
	}

	/// <summary>
	/// Until this is called, Update does nothing, and InitStatus, WeaponDataUp and the other
	/// per-player methods cannot run.
	/// </summary>
	public void SetBlackBoard(AgentBlackBoard userData)
	{
		m_BlackBoard = userData;
		Sight.SetAgentBlackBoard(m_BlackBoard);
	}
	
	//>>载具操作==========================================================================================================//

	/// <summary>
	/// 显示进入载具的按钮
	/// </summary>
	/// <param name="isActive"></param>
	public void ShowEnterVehiclerBtn(bool isActive)
	{
		BtnEnterVehicler.SetActive(isActive);
	}

	/// <summary>
	/// 显示离开载具的按钮
	/// </summary>
	/// <param name="isActive"></param>
	public void ShowExitVehiclerBtn(bool isActive)
	{
		BtnExitVehicler.SetActive(isActive);
	}

	// The buttons and the backpack switch that entering a vehicle hid.
	private List<GameObject> vehicleHidden = new List<GameObject>();

	/// <summary>
	/// Vehicler mode UI Refresh
	/// </summary>
	/// <param name="newUI"></param>
	public void UIfresh(bool newUI)
	{
		// Entering (newUI true) also hides the bag switch, remembering it only if it was visible,
		// puts the sight on the vehicle gun and locks weapon selection. Leaving shows exactly the
		// remembered objects, clears the list and restores the gun's own sight type. Leaving
		// always rebuilds the status panel from the playerAttr set in InitStatus; entering does so
		// only when the blackboard's EAttr has a pic.
		var attr = m_BlackBoard.ModelData.EAttr;
		if(newUI){
			for (var i = 0; i < inputPanelBtn.Count; i++)
			{
				// In vehicle mode every shown collected button except fire is hidden; the else
				// branch shows those again.
				if (inputPanelBtn[i].name != "btn_fire" && inputPanelBtn[i].gameObject.activeSelf)
				{
					vehicleHidden.Add(inputPanelBtn[i].gameObject);
					inputPanelBtn[i].gameObject.SetActive(false);
				}
			}
			//关闭两个背包
			if (m_switchBag.activeSelf)
				vehicleHidden.Add(m_switchBag);
			m_switchBag.gameObject.SetActive(false);

			ShowEnterVehiclerBtn(false);
			ShowExitVehiclerBtn(false);
			// The fire button follows the shared auto-fire cvar in both directions.
			BtnFire.gameObject.SetActive(!CVar.GetSafeCvar("EnableAutoFire", true).Boolean);
			Sight.SetSightType(MuzzleSight.SightType.VehiclerBigGun);
			Weapon_Selection.ForBidClick(true);
			if (attr != null && attr.pic != null)
			{
				PlayerStatus.Init(m_BlackBoard.Health, (int)m_BlackBoard.BaseSetup.MaxHealth, playerAttr.heroName);
			}
		}
		else
		{
			for (var i = 0; i < vehicleHidden.Count; i++)
			{
				vehicleHidden[i].SetActive(true);
			}
			vehicleHidden.Clear();
			BtnFire.gameObject.SetActive(!CVar.GetSafeCvar("EnableAutoFire", true).Boolean);
			//修复进出载具，切回瞄准线问题
			if (m_BlackBoard != null)
				Sight.DectSightType(m_BlackBoard.GunData);
			Weapon_Selection.ForBidClick(false);
			PlayerStatus.Init(m_BlackBoard.Health, (int)m_BlackBoard.BaseSetup.MaxHealth, playerAttr.heroName);
		}
	}

	/// <summary>
	/// Shows the battle UI.
	/// </summary>
	/// <param name="bShow">If set to <c>true</c> b show.</param>
	public void Show(bool bShow)
	{
		gameObject.SetActive(bShow);
	}

	/// <summary>
	/// Shows or hides the status panel, the whole input panel and the sight together.
	/// </summary>
	public void ShowInputPanel(bool bShow)
	{
		PlayerStatus.Show(bShow);
		objInputWidget.SetActive(bShow);
		if (bShow)
		{
			Sight.Show();
		}
		else
		{
			Sight.Hide();
		}
	}
	//<<载具操作==========================================================================================================//

	#region 逃生
	//最高记录title
	//剩余玩家
	//所持空投

	private BattleDropComp m_drop;
	private EscapeComp m_escape;
	/// <summary>
	/// Handle of the pending countdown callback; while it is null, UpEscapeTime returns without
	/// rescheduling.
	/// </summary>
	private object upEscapeTime;

	/// <summary>
	/// Fills the escape labels, reusing the endless wave, time and score labels: survivors against
	/// a fixed 30, picked-up airdrop items against a fixed 3, and revives left. The bracketed hex
	/// values are NGUI color codes.
	/// </summary>
	public void UpEscapeData()
	{
		if (endlessWave == null || m_escape == null)
			return;

		int iPlaneItemCnt = BattleDropMgr.Ins.GetPickupItemNum();
		endlessWave.text = string.Format("剩余玩家:{0}/{1}", m_escape.SurviveNum(), 30);
		endlessTime.text = string.Format("所持空投:{0}/{1}", iPlaneItemCnt, 3);
		highScore.text = string.Format("剩余复活次数:[00FF00]{0}", m_escape.GetHeroResetToBornNum());
	}

	/// <summary>
	/// Reschedules itself through Timer.Instance.Add and stores the new handle, so OnDestroy
	/// removes the latest one. The countdown is shown as minutes and seconds without padding, so
	/// 125 becomes 2:5.
	/// </summary>
	public void UpEscapeTime()
	{
		if (m_drop == null || highTitle == null || upEscapeTime == null)
			return;

		upEscapeTime = Timer.Instance.Add(1f, 1, UpEscapeTime);
		int secondsLeft = m_drop.GetParadropTime();
		highTitle.text = string.Format("空投倒计时:[FF0000]{0}:{1}", secondsLeft / 60, secondsLeft % 60);
	}
	#endregion
}
