using UnityEngine;

/// <summary>
/// The power-up parts of the scenes and the cycle prefab, as the engine would load them: the HUD,
/// pickups of the game's eight power-ups, and the projectile and smoke sound that PowerUpHandler
/// needs.
/// </summary>
public class PowerUpScenes
{
	/// <summary>
	/// The game's eight power-ups, the types GUIPowerUps draws.
	/// </summary>
	public static readonly PowerUp.PowerUpType[] GameTypes = {
		PowerUp.PowerUpType.DropWall, PowerUp.PowerUpType.Jump, PowerUp.PowerUpType.Map, PowerUp.PowerUpType.ShootWall,
		PowerUp.PowerUpType.SloMo, PowerUp.PowerUpType.Smoke, PowerUp.PowerUpType.SlowDown, PowerUp.PowerUpType.SpeedUp
	};

	private static Transform projectilePrefab;
	private static Transform explosionPrefab;

	/// <summary>
	/// A pickup of each of the eight, 4 apart on the first team's way north from its spawn point
	/// (the first 6 ahead of it), listed in the level's powerUps. A cycle riding on collects them all
	/// in its first second.
	/// </summary>
	public static void PlacePickups(LevelStatus level)
	{
		float half = LevelScenes.ArenaSize * 0.5f;
		level.powerUps = new PowerUp[GameTypes.Length];
		for (int i = 0; i < GameTypes.Length; i++)
		{
			level.powerUps[i] = Pickup(GameTypes[i], new Vector3(-half * 0.2f, 0f, -half * 0.8f + 6f + 4f * i));
		}
	}

	/// <summary>
	/// The power-up HUD of a scene: an icon per type and the count digits, each texture named after
	/// what it shows.
	/// </summary>
	public static void Hud()
	{
		GUIPowerUps powerUps = new GameObject("GUIPowerUps").AddComponent<GUIPowerUps>();
		powerUps.textureDropWall = Scenes.Texture("DropWall");
		powerUps.textureJump = Scenes.Texture("Jump");
		powerUps.textureShoot = Scenes.Texture("ShootWall");
		powerUps.textureMap = Scenes.Texture("Map");
		powerUps.textureSpeedUp = Scenes.Texture("SpeedUp");
		powerUps.textureSlowDown = Scenes.Texture("SlowDown");
		powerUps.textureSmoke = Scenes.Texture("Smoke");
		powerUps.textureSloMo = Scenes.Texture("SloMo");
		for (int i = 0; i < powerUps.numbers.Length; i++)
		{
			powerUps.numbers[i] = Scenes.Texture("Number_" + i);
		}
	}

	/// <summary>
	/// A pickup standing on the ground at position: a trigger box on the PowerUps layer, a model,
	/// its sounds and the effect it explodes with.
	/// </summary>
	public static PowerUp Pickup(PowerUp.PowerUpType type, Vector3 position)
	{
		GameObject pickup = new GameObject("PowerUp_" + type);
		pickup.layer = LayerMask.NameToLayer("PowerUps");
		pickup.transform.position = position;
		pickup.AddComponent<NetworkView>();
		BoxCollider box = pickup.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0f, 1f, 0f);
		box.size = new Vector3(2f, 2f, 2f);
		GameObject model = new GameObject("Model");
		model.transform.parent = pickup.transform;
		model.transform.localPosition = new Vector3(0f, 1f, 0f);
		model.AddComponent<MeshRenderer>();
		PowerUp powerUp = pickup.AddComponent<PowerUp>();
		powerUp.powerUpType = type;
		powerUp.model = model;
		powerUp.powerUpFalling = Scenes.Sound(pickup.transform, "PowerUpFalling", 1f);
		powerUp.powerUpStop = Scenes.Sound(pickup.transform, "PowerUpStop", 0.5f);
		powerUp.powerUpSound = Scenes.Sound(pickup.transform, "PowerUpSound", 1f);
		if (explosionPrefab == null)
		{
			explosionPrefab = EngineHost.BuildAsset(PowerUpExplosionPrefab).transform;
		}
		powerUp.explosion = explosionPrefab;
		return powerUp;
	}

	/// <summary>
	/// Gives a cycle (prefab) the projectile its ShootWall fires, and lets its smoke sound last as
	/// long as the smoke.
	/// </summary>
	public static void EquipCycle(PowerUpHandler handler)
	{
		if (projectilePrefab == null)
		{
			projectilePrefab = EngineHost.BuildAsset(ProjectilePrefab).transform;
		}
		handler.projectile = projectilePrefab;
		handler.smokeSound.loop = true;
	}

	/// <summary>
	/// The ShootWall shot: a small trigger box with a Rigidbody and a Projectile.
	/// </summary>
	public static GameObject ProjectilePrefab()
	{
		GameObject shot = new GameObject("Projectile");
		shot.AddComponent<Rigidbody>();
		BoxCollider box = shot.AddComponent<BoxCollider>();
		box.isTrigger = true;
		shot.AddComponent<MeshRenderer>();
		shot.AddComponent<Projectile>();
		return shot;
	}

	/// <summary>
	/// What an exploded pickup leaves: a burst of particles with its sound.
	/// </summary>
	public static GameObject PowerUpExplosionPrefab()
	{
		GameObject explosion = SoundScenes.PlayOnAwakeSound(null, "PowerUpExplosion", 1f).gameObject;
		explosion.AddComponent<ParticleEmitter>();
		explosion.AddComponent<ParticleQualitySettings>();
		return explosion;
	}
}
