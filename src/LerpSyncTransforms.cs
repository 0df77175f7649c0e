/*
 * Makes the target Transform follow the source Transform smoothly. Start first snaps the target
 * onto the source, or disables the component if either Transform is missing. Each Update then
 * eases position one axis at a time with SmoothDamp and turns rotation toward the source with
 * Lerp. The frame delta comes from timeManager when one is assigned and otherwise from Unity's
 * Time.deltaTime.
 */
using UnityEngine;

public class LerpSyncTransforms : MonoBehaviour
{
		public Transform source;
        public Transform target;
        public TimeManager timeManager = null;
		public bool disableRotation = false;
	
		/// <summary>
		/// These are SmoothDamp's running velocities, updated by ref every frame, so the values set
		/// here only act as starting velocities.
		/// </summary>
		public float positionVelocityX = 40.0f;
        public float positionVelocityY = 40.0f;
        public float positionVelocityZ = 40.0f;
		/// <summary>
		/// This is roughly the time the target takes to catch up with the source; smaller values
		/// make it follow more tightly.
		/// </summary>
		public float positionSmoothTime = 0.12f;
        /// <summary>
        /// This is multiplied by the frame delta to give the Lerp fraction for each frame.
        /// </summary>
        public float rotationDamping = 1.0f;

        private static readonly JCsLogger log = new JCsLogger(typeof(LerpSyncTransforms));


        public void Start()
        {
            if (target == null || source == null)
            {
                log.FatalFormat("Both source and target must be set: source == {0}, target == {1}", source, target);
                enabled = false;
                return;
            }

            target.position = source.position;
            if (!disableRotation)
                target.rotation = source.rotation;
        }
	
		public void Update ()
		{
            // Don't update anything if this script is controlling a standalone server's GameObject
            if (NetworkManager.Instance != null && NetworkManager.Instance.IsStandaloneServer && NetworkManager.Instance.isServerSimplified)
                return;

            Vector3 sourcePosition   = source.position;
            Quaternion sourceRotation = source.rotation;
			Vector3 targetPosition   = target.position;
			Quaternion targetRotation = target.rotation;

            float deltaUsed = 0;
            if (timeManager != null)
                deltaUsed = timeManager.DeltaTime;
            else
                deltaUsed = Time.deltaTime;


            // Passing Mathf.Infinity leaves the speed uncapped, and passing deltaUsed lets a
            // custom time scale from timeManager govern the easing.
            targetPosition.x = Mathf.SmoothDamp(targetPosition.x, sourcePosition.x, ref positionVelocityX, positionSmoothTime, Mathf.Infinity, deltaUsed);
            targetPosition.y = Mathf.SmoothDamp(targetPosition.y, sourcePosition.y, ref positionVelocityY, positionSmoothTime, Mathf.Infinity, deltaUsed);
            targetPosition.z = Mathf.SmoothDamp(targetPosition.z, sourcePosition.z, ref positionVelocityZ, positionSmoothTime, Mathf.Infinity, deltaUsed);



			target.position = targetPosition;

            if (!disableRotation)
            {
                // With a delta of 0.016 and a damping of 1, the rotation covers 1.6% of the
                // remaining angle this frame; Quaternion.Lerp clamps the fraction, so a product of
                // 1 or more snaps straight to the source.
                targetRotation = Quaternion.Lerp(targetRotation, sourceRotation, deltaUsed * rotationDamping);

				target.rotation = targetRotation;
            }
        }
	}
