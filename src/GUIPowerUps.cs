/*
 * Draws the local player's held power-ups as HUD icons near the top-right of the screen using
 * Unity's immediate-mode GUI, each with a digit texture for how many are held. One instance stores
 * itself as the static accessor in Awake and is switched off on a standalone server.
 * PowerUpCollected stamps the real time per type; OnGUI checks player and game state, then passes
 * each available type to RenderPowerUpType with a fixed grid slot. That method uses the stamp to
 * play a fading scale-and-wobble bump, clears the stamp when the bump ends, and restores
 * GUI.matrix after each icon.
 */
using UnityEngine;

public class GUIPowerUps : MonoBehaviour
{

    private static readonly JCsLogger log = new JCsLogger(typeof(GUIPowerUps));

    /// <summary>
    /// Set before the server check, so Instance is non-null even when the object is then
    /// deactivated; a later Awake replaces it.
    /// </summary>
    private static GUIPowerUps instance = null;

    public static GUIPowerUps Instance { get { return instance; } }

    public Texture2D textureDropWall;
    public Texture2D textureJump;
    public Texture2D textureShoot;
    public Texture2D textureMap;
    public Texture2D textureSpeedUp;
    public Texture2D textureSlowDown;
    public Texture2D textureSmoke;
    public Texture2D textureSloMo;

    /// <summary>
    /// Indexed by the held count; counts above the last index are clamped to the final texture.
    /// </summary>
    public Texture2D[] numbers = new Texture2D[10];

    public float collectionBumpTime = 3.0f;
    public float collectionBumpIntensity = 1.0f;

    /// <summary>
    /// Holds the realtimeSinceStartup of the last collection per type; an entry exists only while
    /// its bump is still playing.
    /// </summary>
    private System.Collections.Generic.Dictionary<PowerUp.PowerUpType, float> bumpTimes =
        new System.Collections.Generic.Dictionary<PowerUp.PowerUpType, float>();

    void Awake()
    {
        instance = this;

        if (NetworkManager.Instance.IsStandaloneServer)
        {
            this.enabled = false;
            this.gameObject.active = false;
        }
        
    }

    // Use this for initialization
    void Start()
    {
        log.Debug("GUIPowerUps started");
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void PowerUpCollected(PowerUp.PowerUpType type)
    {
        // Overwriting the stamp means collecting the same type again restarts its bump from full
        // strength.
        bumpTimes[type] = Time.realtimeSinceStartup;
    }

    public void OnGUI()
    {
        // Draws nothing while the player is dead, the HUD is disabled, the level is finishing or
        // advancing, the group is not playing, or the level is spawning.
        if (!GameManager.Instance.PlayerSelfData.IsAlive
                || GUIMainConfig.Instance.DisableHUD
                || SinglePlayerStateManager.Instance.IsGameComplete
                || SinglePlayerStateManager.Instance.IsNextLevel
                || !GameManager.Instance.CurrentGameGroup.IsPlaying
                || LevelStatus.GetLevelByData(GameManager.Instance.CurrentGameGroup.CurrentLevel).IsSpawning)
        {
            return;
        }

        PlayerData playerData = GameManager.Instance.PlayerSelfData;

        foreach (PowerUp.PowerUpType type in playerData.AvailablePowerUps)
        {
            switch (type)
            {
                case PowerUp.PowerUpType.DropWall:
                    RenderPowerUpType(playerData, type, 4.5f, 0.0f, textureDropWall);
                    break;
                case PowerUp.PowerUpType.Jump:
                    RenderPowerUpType(playerData, type, 3.0f, 0.0f, textureJump);
                    break;
                case PowerUp.PowerUpType.ShootWall:
                    RenderPowerUpType(playerData, type, 1.5f, 0.0f, textureShoot);
                    break;
                case PowerUp.PowerUpType.Map:
                    // The map icon is hidden while the map camera is active.
                    if (!CameraManager.Instance.CameraMap.gameObject.active)
                    {
                        RenderPowerUpType(playerData, type, 0.0f, 0.0f, textureMap);
                    }
                    break;
                case PowerUp.PowerUpType.SpeedUp:
                    RenderPowerUpType(playerData, type, 0.0f, 2.0f, textureSpeedUp);
                    break;
                case PowerUp.PowerUpType.SlowDown:
                    RenderPowerUpType(playerData, type, 0.0f, 3.5f, textureSlowDown);
                    break;
                case PowerUp.PowerUpType.Smoke:
                    RenderPowerUpType(playerData, type, 0.0f, 5.0f, textureSmoke);
                    break;
                case PowerUp.PowerUpType.SloMo:
                    RenderPowerUpType(playerData, type, 0.0f, 6.5f, textureSloMo);
                    break;
            }
        }

    }

    private void RenderPowerUpType(PlayerData playerData, PowerUp.PowerUpType type, float xIndex, float yIndex, Texture2D img)
    {
        // xIndex 0 pins the icon at Screen.width - 120; other values step left by 12% of the width
        // from Screen.width - 128, e.g. width 1000 and xIndex 1.5 give 1000 - 128 - 180 = 692.
        float x = (xIndex == 0.0f ? Screen.width - 120 : Screen.width - 128 - (xIndex * Screen.width * 0.12f));
        float y = yIndex * Screen.height * 0.12f;

        Matrix4x4 origMatrix = GUI.matrix;

        Vector2 pivot = new Vector2(x + 64, y + 32);

        // In this case the icon is drawn with new random scale and tilt on every GUI call and no
        // count digit.
        if (playerData.PowerUpIsInArea(type))
        {
            Vector2 scale = new Vector2(Random.RandomRange(0.98f, 1.02f), Random.RandomRange(0.99f, 1.01f));
            GUIUtility.ScaleAroundPivot(scale, pivot);
            GUIUtility.RotateAroundPivot(Random.RandomRange(-5.0f, 5.0f), pivot);

            Rect img_group = new Rect(x, y, 128, 64);
            GUI.BeginGroup(img_group);

            Rect img_pos = new Rect(0, 0, 128, 64);
            GUI.Label(img_pos, img);
            GUI.EndGroup();
        }
        else
        {
            // Clamped to 0..numbers.Length-1, so negative or large counts cannot index past the
            // array.
            int count = Mathf.Clamp(playerData.PowerUpCount(type), 0, numbers.Length - 1);

            float timePassed = 0.0f;
            float bumpAmount = 0.0f;

            if (bumpTimes.ContainsKey(type))
            {
                // The lower bound keeps the fraction above zero; the fraction runs from about 0 to
                // 1 as bumpAmount moves from collectionBumpIntensity towards 0.
                timePassed = Mathf.Clamp(Time.realtimeSinceStartup - bumpTimes[type], 0.0001f, collectionBumpTime);
                bumpAmount = Mathfx.Berp(collectionBumpIntensity, 0.0f, timePassed / collectionBumpTime);

                // With exactly one held, the whole icon bumps around its centre, up to 1 + 2 ×
                // intensity in size.
                if (count == 1)
                {
                    Vector2 scale = new Vector2(1.0f + (bumpAmount * 2.0f), 1.0f + (bumpAmount * 2.0f));
                    GUIUtility.ScaleAroundPivot(scale, pivot);
                    GUIUtility.RotateAroundPivot(Random.RandomRange(-bumpAmount * 5.0f, bumpAmount * 5.0f), pivot);
                }

            }

            Rect img_group = new Rect(x, y, 128, 64);
            GUI.BeginGroup(img_group);

            Rect img_pos = new Rect(0, 0, 128, 64);
            GUI.Label(img_pos, img);

            if (bumpTimes.ContainsKey(type) && count > 1)
            {
                // With more than one held, this transform is applied after the icon label, so only
                // the digit bumps, around a pivot in group-local coordinates.
                pivot = new Vector2(16, 8);
                Vector2 scale = new Vector2(1.0f + (bumpAmount * 5.0f), 1.0f + (bumpAmount * 5.0f));
                GUIUtility.ScaleAroundPivot(scale, pivot);
                GUIUtility.RotateAroundPivot(Random.RandomRange(-bumpAmount * 10.0f, bumpAmount * 10.0f), pivot);
            }

            Rect num_pos = new Rect(0, 0, 64, 32);
            GUI.Label(num_pos, numbers[count]);

            GUI.EndGroup();

            // Remove the bump as soon as its over to avoid render time on the matrix operations
            if (timePassed == collectionBumpTime)
            {
                bumpTimes.Remove(type);
            }
        }

        // Restoring the saved matrix keeps this icon's scale and rotation from affecting the next
        // icon.
        GUI.matrix = origMatrix;
    }

}
