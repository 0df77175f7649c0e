/*
 * Scales a legacy particle emitter's size and emission and switches its renderer's render mode and
 * shadows to match the current quality level. Awake records the emitter's and renderer's original
 * values once, applies the settings for the starting level, and starts a coroutine that polls the
 * quality level and reapplies settings when it changes. Each update multiplies the recorded
 * originals rather than the current values, so repeated level changes never compound.
 */
using UnityEngine;
using System.Collections;
[RequireComponent(typeof(ParticleEmitter))]
[RequireComponent(typeof(ParticleRenderer))]
public class ParticleQualitySettings : MonoBehaviour {

	private static readonly JCsLogger log = new JCsLogger(typeof(ParticleQualitySettings));

	public float updateDelay = 0.1f;
	private ParticleEmitter emitter;
	private ParticleRenderer pRenderer;

	private float origMinSize, origMaxSize;

	private float origMinEmission, origMaxEmission;

	private bool origCastShadows;
	private bool origReceiveShadows;

	/// <summary>
	/// Size factors rise and emission factors fall as quality drops. For example, at Fastest a
	/// maxSize of 1 becomes 2 and a maxEmission of 50 becomes 10.
	/// </summary>
	public float fastestFactorSize = 2f;
	public float fastestFactorEmission = 0.2f;
	public ParticleRenderMode fastestParticleRenderMode;
	public float fastFactorSize = 1.8f;
	public float fastFactorEmission = 0.3f;
	
	public ParticleRenderMode fastParticleRenderMode;
	public float simpleFactorSize = 1.6f;
	public float simpleFactorEmission = 0.5f;
	public ParticleRenderMode simpleParticleRenderMode;
	
	public float goodFactorSize = 1.4f;
	public float goodFactorEmission = 0.6f;
	public ParticleRenderMode goodParticleRenderMode;
	
	public float beautifulFactorSize = 1.2f;
	public float beautifulFactorEmission = 0.8f;
	public ParticleRenderMode beautifulParticleRenderMode = ParticleRenderMode.SortedBillboard;
	
	public float fantasticFactorSize = 1.0f;
	public float fantasticFactorEmission = 1.0f;
	public ParticleRenderMode fantasticParticleRenderMode = ParticleRenderMode.SortedBillboard;
	
	void  Awake (){
		// RequireComponent keeps both components on the object, so neither reference is checked
		// for null before its values are read.
		emitter = gameObject.particleEmitter;
		pRenderer = gameObject.GetComponent (typeof(ParticleRenderer)) as ParticleRenderer;

		origMinSize = emitter.minSize;
		origMaxSize = emitter.maxSize;
		
		origMinEmission = emitter.minEmission;
		origMaxEmission = emitter.maxEmission;
		origCastShadows = pRenderer.castShadows;
		origReceiveShadows = pRenderer.receiveShadows;

		StartCoroutine (CheckQuality ());
		
		// The coroutine only reacts to changes, so this call is what applies the level in effect
		// at startup.
		UpdateQualitySettings ();

	}

	public IEnumerator CheckQuality (){
		for (;;) {
			// The level is sampled before the wait and compared after it. A change that reverts
			// within one updateDelay window therefore goes unnoticed.
			QualityLevel currLevel = QualitySettings.currentLevel;
			yield return new WaitForSeconds (updateDelay);
			if (currLevel != QualitySettings.currentLevel)
				UpdateQualitySettings ();
		}
	}

	public void  UpdateQualitySettings (){
		// For a level matched by no case, both factors stay at 1, so size and emission return to
		// their originals. Shadows and render mode keep whatever the previous update set.
		float factorSize = 1.0f;
		float factorEmission = 1.0f;

		switch (QualitySettings.currentLevel) {
		case QualityLevel.Fastest:
			factorSize = fastestFactorSize;
			factorEmission = fastestFactorEmission;
			// The three lowest levels force shadows off. Good and above restore the recorded
			// originals rather than forcing shadows on.
			pRenderer.castShadows = false;
			pRenderer.receiveShadows = false;
			pRenderer.particleRenderMode = fastestParticleRenderMode;
			break;
		case QualityLevel.Fast:
			factorSize = fastFactorSize;
			factorEmission = fastFactorEmission;
			pRenderer.castShadows = false;
			pRenderer.receiveShadows = false;
			pRenderer.particleRenderMode = fastParticleRenderMode;
			break;
		case QualityLevel.Simple:
			factorSize = simpleFactorSize;
			factorEmission = simpleFactorEmission;
			pRenderer.castShadows = false;
			pRenderer.receiveShadows = false;
			pRenderer.particleRenderMode = simpleParticleRenderMode;
			break;
		case QualityLevel.Good:
			factorSize = goodFactorSize;
			factorEmission = goodFactorEmission;
			pRenderer.castShadows = origCastShadows;
			pRenderer.receiveShadows = origReceiveShadows;
			pRenderer.particleRenderMode = goodParticleRenderMode;
			break;
		case QualityLevel.Beautiful:
			factorSize = beautifulFactorSize;
			factorEmission = beautifulFactorEmission;
			pRenderer.castShadows = origCastShadows;
			pRenderer.receiveShadows = origReceiveShadows;
			pRenderer.particleRenderMode = beautifulParticleRenderMode;
			break;
		case QualityLevel.Fantastic:
			factorSize = fantasticFactorSize;
			factorEmission = fantasticFactorEmission;
			pRenderer.castShadows = origCastShadows;
			pRenderer.receiveShadows = origReceiveShadows;
			pRenderer.particleRenderMode = fantasticParticleRenderMode;
			break;
		}
		
		// With origMaxSize 0.5 and Good's factor of 1.4, maxSize is 0.7 however many level changes
		// came before.
		emitter.minSize = origMinSize * factorSize;
		emitter.maxSize = origMaxSize * factorSize;

		emitter.minEmission = origMinEmission * factorEmission;
		emitter.maxEmission = origMaxEmission * factorEmission;
		log.DebugFormat("{0}: size {1}, emission {2}, shadows {3} at {4}", name, emitter.maxSize, emitter.maxEmission, pRenderer.castShadows, QualitySettings.currentLevel);
	}
}
