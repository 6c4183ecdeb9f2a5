/*
 * A singleton pools projectiles and plays their hit sounds. Spawning takes a projectile from a
 * per-type list keyed by the ProjectileType's integer value, or instantiates the prefab when that
 * list is empty, then initialises it and adds it to the active list. Update drives
 * ProjectileUpdate on unfinished projectiles, and FixedUpdate returns finished ones to their pool
 * through CollectProjectile. Hit sounds are picked by physics layer from random clips in SoundInfo
 * and played through one shared positional AudioSource, mostly gated by the EnableSound cvar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;

public class ProjectileManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is null before any manager wakes and is replaced by any later one.
    /// </summary>
    public static ProjectileManager Instance;
    private AudioSource audioSource;
    private Transform audioTransform;
    
    [Serializable]
    public class SoundInfo
    {
        public AudioClip[] defaultHits = new AudioClip[0];
        public AudioClip[] metalHits = new AudioClip[0];
        public AudioClip[] waterHits = new AudioClip[0];

        /// <summary>
        /// Each getter returns null for an empty array, else a random clip; the int Random.Range
        /// excludes its upper bound, so index Length is never picked.
        /// </summary>
        public AudioClip HitDefault
        {
            get
            {
                if (defaultHits.Length == 0)
                    return null;

                return defaultHits[UnityEngine.Random.Range(0, defaultHits.Length)];
            }
        }

        public AudioClip HitMetal
        {
            get
            {
                if (metalHits.Length == 0)
                    return null;

                return metalHits[UnityEngine.Random.Range(0, metalHits.Length)];
            }
        }

        public AudioClip HitWater
        {
            get
            {
                if (waterHits.Length == 0)
                    return null;

                return waterHits[UnityEngine.Random.Range(0, waterHits.Length)];
            }
        }
    }

    public SoundInfo projectileSounds = new SoundInfo();
    public SoundInfo grenadeSounds = new SoundInfo();
    /// <summary>
    /// Indexed by the ProjectileType's integer value; a type outside this array throws when spawned
    /// from an empty pool or pre-cached.
    /// </summary>
    public GameObject[] prefabs = new GameObject[27];
    /// <summary>
    /// Pools of inactive projectiles per type index; a list is created by whichever of
    /// PreCacheProjectile, ForceSpawnProjectile or CollectProjectile first meets that type.
    /// </summary>
    private Dictionary<int, List<Projectile>> CacheOfProjectiles = new Dictionary<int, List<Projectile>>();
    private List<Projectile> activeProjectiles = new List<Projectile>();
    private CVar playSound;

    void Awake()
    {
        Instance = this;
        
        GameObject newGo = new GameObject("ProjectilesAudio", typeof(AudioSource));
        audioSource = newGo.GetComponent<AudioSource>();
        audioSource.playOnAwake = false;
        audioSource.minDistance = 1.0f;
        audioSource.maxDistance = 30.0f;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioTransform = audioSource.transform;

        playSound = CVar.GetSafeCvar("EnableSound", true);
    }

    void OnDestroy()
    {
        projectileSounds = null;
        grenadeSounds = null;
        audioSource = null;
        audioTransform = null;
        activeProjectiles.Clear();
        StopAllCoroutines();
    }

    void Update()
    {
        // A zero delta time, as when timeScale is 0, skips all projectile updates.
        if (Time.deltaTime <= 0)
            return;

        for (int i = 0; i < activeProjectiles.Count; ++i)
        {
            Projectile pr = activeProjectiles[i];
            if (!pr.IsFinished())
            {
                pr.ProjectileUpdate();
            }
        }
    }

    void FixedUpdate()
    {
        // Walking backwards lets RemoveAt(i) run without skipping the next element.
        for (int i = activeProjectiles.Count - 1; i >= 0; --i)
        {
            if (activeProjectiles[i].IsFinished())
            {
                CollectProjectile(activeProjectiles[i]);
                activeProjectiles.RemoveAt(i);
            }
        }
    }

    public void PreCacheProjectile(ProjectileType type, int count)
    {
        List<Projectile> cache = null;
        int typeIdx = (int)type;

        UnityEngine.Object obj = prefabs[typeIdx];
        if (!CacheOfProjectiles.TryGetValue(typeIdx, out cache))
        {
            cache = new List<Projectile>();
            CacheOfProjectiles.Add(typeIdx, cache);
        }

        // This fills the pool up to count, not by count: with 3 cached and count 5, two instances
        // are made; with count at or below the pool size nothing is made.
        for (int i = cache.Count; i < count; ++i)
        {
            GameObject inst = UnityEngine.Object.Instantiate(obj) as GameObject;
            Projectile p = inst.GetComponent<Projectile>();
            inst.SetActive(false);
            cache.Add(p);
        }
    }

    public void ForceSpawnProjectile(ProjectileType inProjeType, Vector3 inPos, Vector3 inDir, Projectile.InitSettings inSettings, ref Projectile projectile)
    {
        int typeIdx = (int)inProjeType;
        List<Projectile> cache = null;
        Projectile p = null;

        if (!CacheOfProjectiles.TryGetValue(typeIdx, out cache))
        {
            cache = new List<Projectile>();
            CacheOfProjectiles.Add(typeIdx, cache);
        }

        // A fresh instance joins the pool only when it is later collected.
        if (cache.Count == 0)
        {
            UnityEngine.Object obj = prefabs[typeIdx];
            GameObject go = UnityEngine.Object.Instantiate(obj) as GameObject;
            p = go.GetComponent<Projectile>();
        }
        else
        {
            // Taking from the front reuses the projectile returned earliest.
            p = cache[0];
            cache.RemoveAt(0);
        }
        // A prefab without a Projectile component leaves p null, and the ref argument keeps its
        // previous value.
        if (p == null)
        {
            Debugger.LogError("ProjectileFactory: Can't create projectile for type " + inProjeType);
            return;
        }
        
        p.transform.parent = transform;
        p.Type = inProjeType;
        // The direction is normalised first, so each ProjectileInit receives a unit vector; init
        // runs before SetActive(true).
        p.ProjectileInit(inPos, inDir.normalized, inSettings);
        activeProjectiles.Add(p);
        p.gameObject.SetActive(true);
        projectile = p;
    }

    public void SpawnProjectile(ProjectileType inProjeType, Vector3 inPos, Vector3 inDir, Projectile.InitSettings inSettings)
    {
        //check agent is proxy and out of camera frustum
        if (inSettings.agent && inSettings.agent.IsProxy)
        {
            // For proxy agents a line from the spawn point to the far clip distance is tested
            // against the main camera frustum, and nothing is spawned when it lies wholly outside.
            Frustum frustum = new Frustum();
            frustum.SetupCamera(GameCamera.Instance.MainCamera, 100);
            Frustum.Location location = frustum.LineInFrustumFast(inPos, inPos + inDir * GameCamera.Instance.MainCamera.farClipPlane);
            if (location == Frustum.Location.OUTSIDE)
            {
                return;
            }
        }

        Projectile p = null;
        ForceSpawnProjectile(inProjeType, inPos, inDir, inSettings, ref p);
    }

    public void CollectProjectile(Projectile projectile)
    {
        if (projectile == null)
        {
            Debugger.LogError("ProjectileFactory: sombody is trying return null object to cache");
            return;
        }

        int typeIdx = (int)projectile.Type;
        // Vector3.down * -1000 is (0, 1000, 0), so pooled projectiles are parked 1000 units above
        // the origin.
        projectile.Clear();
        projectile.gameObject.SetActive(false);
        projectile.transform.position = Vector3.down * -1000;

        List<Projectile> cache = null;
        if (!CacheOfProjectiles.TryGetValue(typeIdx, out cache))
        {
            cache = new List<Projectile>();
            CacheOfProjectiles.Add(typeIdx, cache);
        }

        cache.Add(projectile);
    }

    public void PlaySound(AudioClip clip, Vector3 pos)
    {
        // Sounds farther from the camera than maxDistance (30, so 900 squared) are dropped;
        // comparing squared distances needs no square root.
        if (audioSource.maxDistance * audioSource.maxDistance < Vector3.SqrMagnitude(pos - GameCamera.Instance.CameraPosition))
            return;

        audioTransform.position = pos;
        audioSource.PlayOneShot(clip);
    }

    /// <summary>
    /// Grenade hits do not check the EnableSound cvar, unlike both PlayHitSound overloads.
    /// </summary>
    public void PlayGrenadeHitSound(int layer, Vector3 pos)
    {
        AudioClip clip = null;

        if (layer == ObjectLayer.PhysicsWater)
            clip = grenadeSounds.HitWater;
        else if (layer == ObjectLayer.PhysicsMetal)
            clip = grenadeSounds.HitMetal;
        else
            clip = grenadeSounds.HitDefault;

        if (clip != null)
            PlaySound(clip, pos);
    }

    public void PlayHitSound(int layer, Vector3 pos, ProjectileType inProjType)
    {
        if (playSound.Boolean == false)
            return;
        
        AudioClip clip = null;

        // Plasma projectiles never play a hit sound through this overload.
        if(inProjType == ProjectileType.Plasma)
        	return;

        if (layer == ObjectLayer.PhysicsWater)
            clip = projectileSounds.HitWater;
        else if (layer == ObjectLayer.PhysicsMetal)
            clip = projectileSounds.HitMetal;
        else
            clip = projectileSounds.HitDefault;

        if (clip != null)
            PlaySound(clip, pos);
    }

	
    /// <summary>
    /// Same layer choice as the typed overload, without the Plasma exclusion.
    /// </summary>
    public void PlayHitSound(int layer, Vector3 pos)
    {
        if(playSound.Boolean == false)
            return;
        
        AudioClip clip = null;

        if (layer == ObjectLayer.PhysicsWater)
            clip = projectileSounds.HitWater;
        else if (layer == ObjectLayer.PhysicsMetal)
            clip = projectileSounds.HitMetal;
        else
            clip = projectileSounds.HitDefault;

        if (clip != null)
            PlaySound(clip, pos);
    }


}
