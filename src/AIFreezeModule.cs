/*
 * Freezes an enemy when it receives a FREEZE attack effect, and undoes the freeze when that effect
 * is cleared. At init it subscribes to the enemy's effect events and records the sprite material's
 * original outline, colour ramp and greyscale values. Freeze starts the timer, which keeps
 * IsApplicable true and CanEnd false while it runs. It also starts a coroutine that applies the
 * frozen look, fades it in, holds it, fades it out and restores the originals. While active, the
 * module pauses the animator, sets the stored start velocity and clears BURN every fixed tick.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;


public class AIFreezeModule : EnemyAIModule
{
    /// <summary>
    /// Inspector targets for the frozen look. Their blend and alpha fields are then driven by
    /// BlendFreezeMaterial.
    /// </summary>
    [SerializeField] private InnerOutline m_innerOutline;
    [System.Serializable]
    private struct InnerOutline
    {
        public Color InnerOutlineColor;
        public float InnerOutlineThickness;
        public float InnerOutlineAlpha;
        public float InnerOutlineGlow;
        public float OnlyRenderInnerOutline;
    }

    [SerializeField] private ColorRamp m_colorRamp;
    [System.Serializable]
    private struct ColorRamp
    {
        public Texture ColorRampTexture;
        public float RampLuminosity;
        public float RampAffectsEverything;
        public float RampBlend;
    }

    [SerializeField] private GreyScale m_greyScale;
    [System.Serializable]
    private struct GreyScale
    {
        public float GreyscaleLuminosity;
        public Color GreyscaleTintColor;
        public float GreyscaleAffectsEverything;
        public float GreyscaleBlend;
    }

    /// <summary>
    /// Invoked with true when the module starts and false when it ends.
    /// </summary>
    [HideInInspector] public UnityEvent<bool> m_onEffectChangeStatus;

    /// <summary>
    /// Snapshot of the material taken at init, used to undo the frozen look.
    /// </summary>
    private InnerOutline m_innerOutlineOriginal;
    private ColorRamp m_colorRampOriginal;
    private GreyScale m_greyScaleOriginal;


    /// <summary>
    /// Renderer.material returns a per-renderer instance, so these writes do not change other
    /// objects sharing the source material.
    /// </summary>
    private Material m_materialInstance;
    /// <summary>
    /// Tracks the running fade so that a new freeze or a clear can stop it first.
    /// </summary>
    private Coroutine m_materialAnimCoroutine;

    /// <summary>
    /// Drives both IsApplicable and CanEnd.
    /// </summary>
    private CooldownTimer m_freezeLength = new();
    /// <summary>
    /// This is only ever zero here, so the enemy's velocity is set to zero when the freeze starts.
    /// </summary>
    private Vector3 m_startVelocity = Vector3.zero;

    public override void InitModule(EnemyAIControllerBase a_CharacterControllerBase)
    {
        base.InitModule(a_CharacterControllerBase);

        // need to know when to apply the freeze effect
        m_Enemy.OnAttackEffectReceived.AddListener(HandleAttackEffects);
        m_Enemy.OnClearAttackEffectReceived.AddListener(HandleClearAttackEffects);
        m_materialInstance = m_Enemy.GetSpriteRenderer().material;
        // Runs after the material is fetched and before any freeze can occur, so the snapshot
        // holds the unfrozen values.
        GetMaterialProperties();
    }

    private void GetMaterialProperties()
    {
        m_innerOutlineOriginal.InnerOutlineColor = m_materialInstance.GetColor("_InnerOutlineColor");
        m_innerOutlineOriginal.InnerOutlineThickness = m_materialInstance.GetFloat("_InnerOutlineThickness");
        m_innerOutlineOriginal.InnerOutlineAlpha = m_materialInstance.GetFloat("_InnerOutlineAlpha");
        m_innerOutlineOriginal.InnerOutlineGlow = m_materialInstance.GetFloat("_InnerOutlineGlow");
        m_innerOutlineOriginal.OnlyRenderInnerOutline = m_materialInstance.GetFloat("_OnlyInnerOutline");

        m_colorRampOriginal.ColorRampTexture = m_materialInstance.GetTexture("_ColorRampTex");
        m_colorRampOriginal.RampLuminosity = m_materialInstance.GetFloat("_ColorRampLuminosity");
        m_colorRampOriginal.RampAffectsEverything = m_materialInstance.GetFloat("_ColorRampOutline");
        m_colorRampOriginal.RampBlend = m_materialInstance.GetFloat("_ColorRampBlend");

        m_greyScaleOriginal.GreyscaleLuminosity = m_materialInstance.GetFloat("_GreyscaleLuminosity");
        m_greyScaleOriginal.GreyscaleAffectsEverything = m_materialInstance.GetFloat("_GreyscaleOutline");
        m_greyScaleOriginal.GreyscaleTintColor = m_materialInstance.GetColor("_GreyscaleTintColor");
        m_greyScaleOriginal.GreyscaleBlend = m_materialInstance.GetFloat("_GreyscaleBlend");
    }

    private void HandleAttackEffects(AttackEffect _attackEffect, int _attackDamage, GameObject _attacker)
    {
        // only process our effect
        if (_attackEffect.BaseEffect != WeaponEffects.FREEZE)
            return;

        // FloatValue is used as the freeze length, the same value the coroutine waits on in
        // seconds.
        Freeze(_attackEffect.FloatValue);
    }

    private void HandleClearAttackEffects(WeaponEffects _attackEffect)
    {
        if (_attackEffect != WeaponEffects.FREEZE)
            return;

        // Shortens the freeze to zero length. The originals are then restored at once instead of
        // waiting for the fade out.
        m_freezeLength.SetCooldown(0.0f);

        SetProperties(m_innerOutlineOriginal, m_colorRampOriginal, m_greyScaleOriginal, false);

        // Stopping the fade keeps it from writing frozen values over the restored ones on a later
        // frame.
        if (m_materialAnimCoroutine != null) StopCoroutine(m_materialAnimCoroutine);
        m_materialAnimCoroutine = null;
    }

    private void Freeze(float _length)
    {
        // The length is set before SetLastUse, so a freeze received during another restarts the
        // timer with the new length.
        m_freezeLength.SetCooldown(_length);
        m_freezeLength.SetLastUse();

        if (m_materialAnimCoroutine != null) StopCoroutine(m_materialAnimCoroutine);
        // The previous fade is stopped first, so only one coroutine writes to the material.
        m_materialAnimCoroutine = StartCoroutine(FreezeMaterial(_length));
    }

    protected override void StartModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
        // The start velocity is zero, so the enemy stops when the freeze begins.
        m_ControlledCollider.SetVelocity(m_startVelocity);

        // pause spriteanimator speed
        m_SpriteAnimator.GetComponent<Animator>().speed = 0;

        m_onEffectChangeStatus?.Invoke(true);
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();

        // restart spriteanimator speed
        m_SpriteAnimator.GetComponent<Animator>().speed = 1;

        m_onEffectChangeStatus?.Invoke(false);
    }

    public override void FixedUpdateModule()
    {
        // being frozen cancels any burn
        m_Enemy.ClearAttackEffect(WeaponEffects.BURN);
    }

    public override bool CanEnd()
    {
        return m_freezeLength.IsComplete;
    }

    public override bool IsApplicable()
    {
        return !m_freezeLength.IsComplete;
    }

    public override string GetSpriteState()
    {
        return "";
    }

    private IEnumerator FreezeMaterial(float _freezeLength)
    {
        float animTime = 0.2f; //time to lerp in/out
        float t = 0.0f;
        // All frozen targets are written at once. The blend and alpha fields are overwritten by
        // the fade in this same frame, before anything renders.
        SetProperties(m_innerOutline, m_colorRamp, m_greyScale, true);

        //Freeze in
        while (t < animTime)
        {
            // t is incremented before blending, so the first step is deltaTime/0.2 and t can
            // overshoot 1. BlendFreezeMaterial clamps it.
            t += Time.deltaTime;
            BlendFreezeMaterial(t / animTime);
            yield return null;
        }

        //hold freeze state for duration
        yield return new WaitForSeconds(_freezeLength - animTime);

        //blend back out
        while(t > 0)
        {
            t -= Time.deltaTime;
            BlendFreezeMaterial(t / animTime);
            yield return null;
        }

        // Restores the values captured at init once the fade reaches zero.
        SetProperties(m_innerOutlineOriginal, m_colorRampOriginal, m_greyScaleOriginal, false);
    }

    /// <summary>
    /// Writes every property in all three groups to the material instance, using the given structs.
    /// </summary>
    private void SetProperties(InnerOutline _innerOutline, ColorRamp _colorRamp, GreyScale _greyScale, bool _freezeStart)
    {
        m_materialInstance.SetColor("_InnerOutlineColor", _innerOutline.InnerOutlineColor);
        m_materialInstance.SetFloat("_InnerOutlineThickness", _innerOutline.InnerOutlineThickness);
        m_materialInstance.SetFloat("_InnerOutlineAlpha", _innerOutline.InnerOutlineAlpha);
        m_materialInstance.SetFloat("_InnerOutlineGlow", _innerOutline.InnerOutlineGlow);
        m_materialInstance.SetFloat("_OnlyInnerOutline", _innerOutline.OnlyRenderInnerOutline);

        m_materialInstance.SetTexture("_ColorRampTex", _colorRamp.ColorRampTexture);
        m_materialInstance.SetFloat("_ColorRampLuminosity", _colorRamp.RampLuminosity);
        m_materialInstance.SetFloat("_ColorRampOutline", _colorRamp.RampAffectsEverything);
        m_materialInstance.SetFloat("_ColorRampBlend", _colorRamp.RampBlend);

        m_materialInstance.SetFloat("_GreyscaleLuminosity", _greyScale.GreyscaleLuminosity);
        m_materialInstance.SetFloat("_GreyscaleOutline", _greyScale.GreyscaleAffectsEverything);
        m_materialInstance.SetColor("_GreyscaleTintColor", _greyScale.GreyscaleTintColor);
        m_materialInstance.SetFloat("_GreyscaleBlend", _greyScale.GreyscaleBlend);
    }

    /// <summary>
    /// Maps t in [0,1] onto fixed maxima. For example, t = 0.5 gives greyscale blend 0.2, ramp
    /// blend 0.15 and outline alpha 0.35. These maxima replace the inspector values for those three
    /// properties.
    /// </summary>
    private void BlendFreezeMaterial(float t)
    {
        t = Mathf.Clamp01(t);

        //Blend greyscale
         m_materialInstance.SetFloat("_GreyscaleBlend", Mathf.Lerp(0.0f, 0.4f, t));

        //Blend colour ramp
         m_materialInstance.SetFloat("_ColorRampBlend", Mathf.Lerp(0.0f, 0.3f, t));

        //Blend outline to Freeze blue
         m_materialInstance.SetFloat("_InnerOutlineAlpha", Mathf.Lerp(0.0f, 0.7f, t));
    }
}
