/*
 * Runs the battle weapon panel: the main gun's icon, name and ammo, one slot for a backup gun, and
 * switching. RefershRealTimeGunData refreshes ammo and, when the gun ID changes, rebuilds the pack
 * for the level type, moves the gun to the top with DeployList, stores it with SetState and
 * redraws through updateWeapon. ChangeNext and UpWeaponBag hand a chosen gun to OnChangeGun
 * listeners, then redraw. gunDatas keeps pack order; uigunData keeps display order with the main
 * gun first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class weapon_select : MonoBehaviour
{
	public delegate void OnChangeGunCall (GunData data);
	public OnChangeGunCall OnChangeGun;
	public bool CanChange=false;
    #region  value
    private bool isPressd = false;
	private GameObject weapons;
	private GameObject weaponNow;
	private UILabel lblBullet;
	public UILabel lblGunName;
	/// <summary>
	/// -1 never equals a real count, so the first RefershBullet call always writes the label.
	/// </summary>
	private int _curBullets = -1;
	private int _maxbullets = -1;

	private GameObject boxCollider;
    
    //大图 武器图片
    private UITexture txtIcon;
    //小图 武器图片
    private UIBattleSelectGun[] selectGun;

	private List<GunData> gunDatas;
	private List<GunData> uigunData;

	public int currWeaponIndex = 0;
	StorageModel  lastUseGunModel;
    #endregion
	void Awake ()
	{
		boxCollider = transform.Find ("weaponBG/collider").gameObject;
		weaponNow = transform.Find ("weaponBG").gameObject;
		lblBullet = weaponNow.transform.Find ("lbl_bullet").GetComponent<UILabel> ();
		lblGunName = weaponNow.transform.Find ("lbl_gun_name").GetComponent<UILabel> ();
		weapons = transform.Find ("container").gameObject;
		txtIcon = weaponNow.transform.Find ("weaponSprite").GetComponent<UITexture> ();
        selectGun = weapons.GetComponentsInChildren<UIBattleSelectGun> (true);
    }
	
	public void ForBidClick(bool isTrue){
		boxCollider.gameObject.SetActive(isTrue);
	}
    /// <summary>
    /// 设置主武器信息
    /// </summary>
	public void SetMainInfo (GunData gun)
	{
        SetMainIcon(gun.WeaponConfig.weaponPic);
		lblGunName.text = gun.WeaponConfig.weaponName;
		RefershBullet (gun.AmmoInClip, gun.MaxAmmoInClip);
	}

	private void SetMainIcon (string name)
	{
		// Skips the load when the shown texture already has this name.
		if ((txtIcon.mainTexture != null) && txtIcon.mainTexture.name == name) return;
		Action<Texture> loadok = (Texture txt) => {
			this.txtIcon.mainTexture = txt;
			// Textures under 410 wide or 150 high keep their native pixel size; others, and a null
			// result, become 200 by 100. Example: 300x120 stays pixel-perfect, 512x256 becomes
			// 200x100.
			if (null != txt && (txt.width < 410 || txt.height < 150))
			{
				this.txtIcon.MakePixelPerfect();
			}
			else 
			{
				this.txtIcon.SetDimensions(200,100);
			}
		};
		
		UIHelper.LoadTexture(name, loadok);
	} 

	private bool first=true;
	private bool showColor=false;
	public void RefershBullet (int curBullets, int maxbullets)
	{
		// Redraws only when either number changed; showColor prefixes NGUI's yellow color tag.
		if (_curBullets != curBullets || _maxbullets != maxbullets) {
			if(showColor)
				lblBullet.text = string.Format ("[FFFF00]{0}/{1}", ConstStringTable.GetNumIntern(curBullets),  ConstStringTable.GetNumIntern(maxbullets));
			else
				lblBullet.text = string.Format ("{0}/{1}", ConstStringTable.GetNumIntern(curBullets), ConstStringTable.GetNumIntern(maxbullets));
			
			_curBullets = curBullets;
			_maxbullets = maxbullets;
		}
	}


   

    /// <summary>
    /// 设置其他武器的显示图标
    /// </summary>
    public void SetOtherInfo ()
	{
		// Index 1 of uigunData is the first gun after the main one; only the first small slot is
		// used, and it is hidden when the pack has fewer than two guns.
		if (uigunData.Count > 1) {
            GunData _gunData = uigunData[1];
                if (_gunData != null) {
                    selectGun[0].SetIcon(_gunData.WeaponConfig.weaponPic);
                }
		} 
        //把备用武器隐藏
		if (gunDatas.Count < 2) {
            selectGun[0].gameObject.SetActive(false);
		} else {
            selectGun[0].gameObject.SetActive(true);
		}
	}


    /// <summary>
    /// 刷新武器UI
    /// </summary>
    /// <param name="curid"></param>
    private void updateWeapon (int curid)
	{
		// With currWeaponIndex at 0, as UpWeaponBag sets it, this returns only on a missing or
		// empty pack.
		if (gunDatas == null || gunDatas.Count <= currWeaponIndex)
			return;
		
		uigunData = new List<GunData> ();
		
		
		GunData needMainGunData = gunDatas [0];
		
		
		// The last gun matching curid becomes main. If none matches, gunDatas[0] is main and also
		// stays in the list: pack A, B with an unknown ID gives A, A, B.
		for (int i = 0; i < gunDatas.Count; i++) {
			if (gunDatas [i].WeaponID == curid) {
				needMainGunData = gunDatas [i];
			} else {
				uigunData.Add (gunDatas [i]);
			}
		}
		uigunData.Insert (0, needMainGunData);
		SetMainInfo (uigunData [0]);
		SetOtherInfo ();
	}


	/// <summary>
	/// 根据关卡获取武器包
	/// </summary>
	/// <returns></returns>
	private List<GunData> GerCombatPack ()
	{
		List<GunData> lists;
		// Starts from the guns GunMgr allows for this level type; only Weapon Master and Escape
		// replace it, Escape keeping the current pack if it has guns, else one gun by ID 1101.
		// Sorted by ascending weaponType.
		lists = GunMgr.Instance.GetEquipGunByLimit (LevelSys.Instance.GetLevelType ());
		switch (LevelSys.Instance.GetLevelType ()) {
		case LevelType.Level_Field_Type:
			break;
		case LevelType.Level_Normal_Type:
			break;
		case LevelType.Level_Endless_Type:
			break;
		case LevelType.Level_Guard_Type:
			break;
		case LevelType.Level_PVP_Type:
			break;
		case LevelType.Level_Treasure_Type:
			break;
		case LevelType.Level_Melee_type:
			break;
		case LevelType.Level_Boss_type:
			break;
		case LevelType.Level_GunKing_type:
			break;
		case LevelType.Level_Weapon_Master:
			GunData heroGun = GunMgr.Instance.GetGunById (LevelSys.Instance.GetHero ().BlackBoard.TempGunData.WeaponID);
			lists = new List<GunData> {heroGun};
			break;
		case LevelType.Level_Team_Type:
			break;
		case LevelType.Level_Escape_Type:
			if (gunDatas != null && gunDatas.Count > 0) {
				lists = gunDatas;
			} else {
				GunData defaultGun = GunMgr.Instance.GetGunById (1101);
				lists = new List<GunData> { defaultGun };
			}
			break;
		}
		lists.Sort (delegate(GunData x, GunData y) {
			return x.WeaponConfig.weaponType.CompareTo (y.WeaponConfig.weaponType);
		});
		
		return lists;
	}

	private List<GunData> GetResetCombatPack ()
	{
		List<GunData> lists;
		lists = GunMgr.Instance.GetEquipGunByLimit (LevelSys.Instance.GetLevelType ());
		switch (LevelSys.Instance.GetLevelType ()) {
		case LevelType.Level_Field_Type:
			break;
		case LevelType.Level_Normal_Type:
			break;
		case LevelType.Level_Endless_Type:
			break;
		case LevelType.Level_Guard_Type:
			break;
		case LevelType.Level_PVP_Type:
			break;
		case LevelType.Level_Treasure_Type:
			break;
		case LevelType.Level_Melee_type:
			break;
		case LevelType.Level_Boss_type:
			break;
		case LevelType.Level_GunKing_type:
			break;
		case LevelType.Level_Weapon_Master:
			GunData heroGun = GunMgr.Instance.GetGunById (LevelSys.Instance.GetHero ().BlackBoard.TempGunData.WeaponID);
			lists = new List<GunData> { heroGun };
			break;
		case LevelType.Level_Team_Type:
			break;
		// Unlike GerCombatPack, Escape here always restarts from the single gun with ID 1101.
		case LevelType.Level_Escape_Type:
			if (gunDatas != null && gunDatas.Count > 0) {
				GunData defaultGun = GunMgr.Instance.GetGunById (1101);
				lists = new List<GunData> { defaultGun };
			} else {
				GunData defaultGun = GunMgr.Instance.GetGunById (1101);
				lists = new List<GunData> { defaultGun };
			}
			break;
		}
		lists.Sort (delegate(GunData x, GunData y) {
			return x.WeaponConfig.weaponType.CompareTo (y.WeaponConfig.weaponType);
		});
		return lists;
	}
	
	//更新武器列表
	public List<GunData> UpWeaponBag ()
	{
		// Expects a non-empty pack: its first gun goes to OnChangeGun listeners and becomes main.
		currWeaponIndex = 0;
		List<GunData> lists = GetResetCombatPack ();
		SetGun (lists [0]);
		SetState (lists);
		updateWeapon (lists [0].WeaponID);
		return lists;
	}
	
	public void AddItemToWeaponList (GunData data)
	{
		if (data == null)
			return;
		List<GunData> lists = GerCombatPack ();
		DeployList (ref lists, data);
		SetState (lists);
		updateWeapon (data.WeaponID);
	}
	
	//武器的排序 因为要考虑到枪的安装  所以直接置顶处理吧   置顶后就是主武器
	public void DeployList (ref List<GunData> gunList, GunData gun, bool Stick=true)
	{
		// A gun without config leaves the list unchanged; a gun that replaces none still goes on top.
		if (gun == null || gun.WeaponConfig == null)
			return;
		
		List<GunData> newlist = new List<GunData> ();
		for (int i = 0; i<gunList.Count; i++) {
			// Trace: pack P (type 1), S (type 2) with a type-1 gun N gives N, S, so N replaces
			// index 0; with a type-2 N, P is kept and S's turn inserts N in front, giving N, P.
			if (gunList [i].WeaponConfig.weaponType == 1) {
				if (gun.WeaponConfig.weaponType == 1) {
					newlist.Add (gun);
					for(int p =1; p<gunList.Count;p++){
						newlist.Add (gunList[p]);
					}
					break;
				} else {
					newlist.Add (gunList [i]);
				}

			} else {
				newlist.Insert (0, gun);
			}
		}
		// A gun not yet placed, as with an empty list, goes to the front.
		if (!newlist.Contains (gun))
			newlist.Insert (0, gun);
		gunList = newlist;
	}
	
	//设置状态
	public void SetState (List<GunData> _gunDatas)
	{
		// Also resets the hero's Gadget desire to 0 when LevelSys returns a hero.
		gunDatas = _gunDatas;
		Agent player = LevelSys.Instance.GetHero ();	
		if (player)
			player.BlackBoard.Desires.Gadget = 0;
	}
	
	//武器切换
	public void ChangeNext ()
	{
		GunData outData = GetNextGunData (true);
		// The next gun is looked up even when CanChange is false, but applied only when it is
		// true.
		if (outData != null && CanChange) {
			SetGun (outData);
			updateWeapon (outData.WeaponID);
            
        }
    }

	
	public GunData GetNextGunData (bool isNext)
	{
		Agent player = LevelSys.Instance.GetHero ();
		// Returns the first gun whose ID differs from the equipped one; with no hero, or when
		// every gun matches, gunDatas[0]. Pack A (equipped), B gives B.
		GunData outData = gunDatas [0];
		if (!player)
			return outData;
		
		int currgunID = player.WeaponComponent.GetCurrentWeapon ().WeaponData.WeaponID;
		for (int i = 0; i < gunDatas.Count; i++) {
			if (gunDatas [i].WeaponID != currgunID) {
				outData = gunDatas [i];
				break;
			}
		}
		return outData;
	}
	
	public void SetGun (GunData gun)
	{
		// The change is counted for GuideRecordMgr only when a listener receives it.
		if (OnChangeGun != null){
            OnChangeGun(gun);
            GuideRecordMgr.Instance.AddChangeGunTimes(1);
        }
    }

	int lastWeaponID=-1;
	
	public void RefershRealTimeGunData(GunData data)
	{
		if (data == null)
			return;

		// IDs above 9900 hide the ammo label.
		if(data.WeaponID > 9900){
			lblBullet.gameObject.SetActive(false);
		}else{
			lblBullet.gameObject.SetActive(true);
			// A clip larger than the base magazineSize turns the ammo text yellow. Since first is
			// reset after drawing, a newly switched gun is drawn with the previous color and
			// checked on its next call.
			if(first)
			{
				first = false;
				if(data.MaxAmmoInClip > data.curAttr.magazineSize)
				{
					showColor = true;
				}
			}
			RefershBullet (data.AmmoInClip, data.MaxAmmoInClip);
		}

		// In Weapon Master and Escape the main info is rewritten and the backup slot hidden on
		// every call, before any rebuild below.
		if (LevelSys.Instance.GetLevelType() == LevelType.Level_Weapon_Master || LevelSys.Instance.GetLevelType () == LevelType.Level_Escape_Type) {
			SetMainInfo (data);
            selectGun[0].gameObject.SetActive(false);
		}
		if (data.WeaponID != lastWeaponID) {
            AddItemToWeaponList(data);
            lastWeaponID = data.WeaponID;
            first = true;
            showColor = false;
        }
    }

}
