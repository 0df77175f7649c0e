using UnityEngine;

/// <summary>
/// The power-up parts of the level scenes and the cycle prefab, as the engine would load them:
/// pickups of the game's eight power-ups, and the projectile, smoke, jump trail and sounds that
/// PowerUpHandler needs.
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

	/// <summary>
	/// A pickup of each of the eight, the first at start and each next one step further, listed in
	/// the level's powerUps.
	/// </summary>
	public static void PlacePickups(LevelStatus level, Vector3 start, Vector3 step)
	{
		level.powerUps = new PowerUp[GameTypes.Length];
		for (int i = 0; i < GameTypes.Length; i++)
		{
			level.powerUps[i] = Pickup(GameTypes[i], start + step * i);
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
		powerUp.explosion = EngineHost.BuildAsset(PowerUpExplosionPrefab).transform;
		return powerUp;
	}

	/// <summary>
	/// Gives a cycle (prefab) what its PowerUpHandler uses: the projectile prefab, a smoke emitter
	/// and a jump trail that are off until used, and the jump and smoke sounds.
	/// </summary>
	public static void EquipCycle(PowerUpHandler handler)
	{
		Transform cycle = handler.transform;
		handler.projectile = EngineHost.BuildAsset(ProjectilePrefab).transform;
		handler.smokeGenerator = Emitter(cycle, "SmokeGenerator");
		handler.jumpTrail = Emitter(cycle, "JumpTrail");
		handler.jumpSound = Scenes.Sound(cycle, "JumpSound", 1f);
		handler.smokeSound = Scenes.Sound(cycle, "SmokeSound", 2f);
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
		box.center = new Vector3(0f, 1f, 0f);
		shot.AddComponent<MeshRenderer>();
		shot.AddComponent<Projectile>();
		return shot;
	}

	/// <summary>
	/// What an exploded pickup leaves: a burst of particles with its sound.
	/// </summary>
	public static GameObject PowerUpExplosionPrefab()
	{
		GameObject explosion = new GameObject("PowerUpExplosion");
		explosion.AddComponent<ParticleEmitter>();
		AudioSource sound = explosion.AddComponent<AudioSource>();
		sound.clip = new AudioClip("PowerUpExplosion", 1f);
		explosion.AddComponent<PlayOnAwake>().soundToPlay = sound;
		return explosion;
	}

	private static ParticleEmitter Emitter(Transform parent, string name)
	{
		GameObject holder = new GameObject(name);
		holder.transform.parent = parent;
		holder.transform.localPosition = Vector3.zero;
		ParticleEmitter emitter = holder.AddComponent<ParticleEmitter>();
		emitter.emit = false;
		return emitter;
	}
}
