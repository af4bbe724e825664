/*
 * Animates or instantly applies a material change on a GameObject, as a component attached by
 * Setup. Begin resets any earlier run, resolves the target material slot, and has
 * MaterialManipulator write the immediate settings and record start and target values, preserving
 * every original in a revert action. Then the controller either waits for outside progress calls,
 * finishes at once, or runs the Lerp coroutine through CoroutineRunner for the configured
 * duration, looping or ping-ponging if asked. End renders the final state, fires the completion
 * callback once and can destroy the component, so it is the single exit point for every path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Procedures;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using BelvoTo.Utilities;
using Action = System.Action;

namespace Pelberia.Common.Procedures
{
    public class MaterialController : MonoBehaviour
    {

        #region Inner-Workings
        /*
         * The foundation of this is the MaterialManipulator class.  Any animation/ changing of the material modification 
         * should take place in this class, and all the config values that are relevant to it should take place here
         * (e.g, not in the parent class).
         * This is exposed to the revert code, so that it can also alter the props.  E.g, this is also the class
         * that generates the needed revert action configuration.
         */
        private Material _material = null;
        /// <summary>
        /// The step's completion callback; End clears it before invoking it, so it runs at most
        /// once per Begin.
        /// </summary>
        private Action _complete = null;
        /// <summary>
        /// Set to this by Begin and checked by End: while it is null, End returns without touching
        /// anything.
        /// </summary>
        private MaterialController _materialController = null;
        /// <summary>
        /// Copied from the configuration in Begin and read by Lerp on every frame.
        /// </summary>
        private bool _loop;
        private float _duration;
        private System.Threading.CancellationToken _finishQuickly;
        private ConfigurationAction.WrapMode _mode;
        /// <summary>
        /// Flipped by Lerp on each PingPong wrap; UpdateProgress inverts progress while it is set.
        /// </summary>
        private bool _playBackwards = false;
        private MaterialManipulator _materialManipulator;
        
        
        /// <summary>
        /// Splits a configuration into settings written immediately during PrepareForAnimation and
        /// colour, float and vector targets kept with their start values for later interpolation.
        /// </summary>
        public class MaterialManipulator
        {
            private readonly Material _material;
            public Material Material => _material;
            public MaterialManipulator(Material material)
            {
                _material = material;
            }
            
            /// <summary>
            /// Each entry holds the property name, the value read from the material at preparation
            /// time, and the target value.
            /// </summary>
            private readonly List<(string, Color, Color)> _colorValues = new List<(string, Color, Color)>();
            private readonly List<(string, float, float)> _floatValues = new List<(string, float, float)>();
            /// <summary>
            /// Vector entries carry a setter instead of a property name, because tiling and offset
            /// are written through Material properties.
            /// </summary>
            private readonly List<(Vector2, Vector2, Action<Material, Vector2>)> _vectorValues = new List<(Vector2, Vector2, Action<Material, Vector2>)>();
            private RevertMaterialConfigurationAction _revertAction;
            /// <summary>
            /// Clears earlier targets, so calling it again replaces them. Every write made here
            /// first asks the revert action to preserve the current value.
            /// </summary>
            public void PrepareForAnimation(MaterialConfigurationAction configuration, RevertMaterialConfigurationAction revertAction)
            {
                _colorValues.Clear();
                _floatValues.Clear();
                _vectorValues.Clear();
                _revertAction = revertAction;

                // The Color32 target is converted to a Color when stored, so interpolation runs in
                // the 0 to 1 range.
                SetupColor32("_BaseColor", configuration.BaseColor);

                SetupFloat("_Metallic", configuration.Metallic);
                SetupFloat("_Smoothness", configuration.Smoothness);
                SetupFloat("_BumpScale", configuration.NormalScale);
                SetupFloat("_Parallax", configuration.HeightScale);
                SetupFloat("_OcclusionStrength", configuration.OcclusionStrength);

                // Turning on the emission keyword happens immediately; only the colour itself is
                // interpolated.
                if (configuration.EmissionHdrColor.HasValue)
                {
                    SetupKeyword("_EMISSION", true);
                    SetupColor("_EmissionColor", configuration.EmissionHdrColor);
                }

                // Start values are read from the material now, so a later Begin on the same
                // material starts from whatever an earlier change left.
                SetupVector2Action(configuration.Tiling, _material.mainTextureScale, (m, scale) =>  m.mainTextureScale = scale);
                SetupVector2Action(configuration.Offset, _material.mainTextureOffset, (m, scale) =>  m.mainTextureOffset = scale);


                // Starts as the explicit blending choice; the transparent branch below fills in
                // Alpha when none was given.
                var useBlend = configuration.BlendingMode;
                if (configuration.SurfaceType.HasValue)
                {
                    int  surfaceType = (int) configuration.SurfaceType.Value;
                    var opaque = (configuration.SurfaceType.Value == SurfaceType.Opaque);
                    SetInt("_Surface", surfaceType);
                    if (opaque)
                    {
                        // From the standard shader gui. Sets blending for opaque materials:
                        SetTag("RenderType", "");
                        SetInt("_SrcBlend", (int) BlendMode.One);
                        SetInt("_SrcBlendAlpha", (int) BlendMode.One);
                        SetInt("_DstBlend", (int) BlendMode.Zero);
                        SetInt("_DstBlendAlpha", (int) BlendMode.Zero);
                        SetInt("_ZWrite", 1);
                        SetKeyword("_ALPHAPREMULTIPLY_ON", false);
                        SetQueue((int) UnityEngine.Rendering.RenderQueue.Geometry);
                        SetShaderPass("ShadowCaster", true);
                    }
                    else
                    {
                        // Transparent surfaces cull back faces and default to Alpha blending,
                        // which sends them into the blending block below.
                        SetInt("_Cull",(int) UnityEngine.Rendering.CullMode.Back);
                        if (!useBlend.HasValue)
                        {
                            useBlend = BlendingMode.Alpha;
                        }
                    }
                }
                

                // Runs after the surface block, so an explicit BlendingMode also applies when
                // SurfaceType is Opaque or unset, overwriting the opaque blend, ZWrite, queue and
                // shadow pass values set above.
                if (useBlend.HasValue)
                {
                    // From the standard shader gui. Sets blending for transparent materials:
                    SetTag("RenderType", "Transparent");
                    SetInt("_ZWrite", 0);
                    SetQueue((int) UnityEngine.Rendering.RenderQueue.Transparent);
                    SetShaderPass("ShadowCaster", false);
                    
                    switch (useBlend.Value)
                    {
                        // Standard blend equations: Alpha gives src*a + dst*(1-a), Premultiply src
                        // + dst*(1-a), Additive src + dst, Multiply src*dst.
                        case BlendingMode.Alpha:
                            SetInt("_SrcBlend", (int) BlendMode.SrcAlpha);
                            SetInt("_SrcBlendAlpha", (int) BlendMode.SrcAlpha);
                            SetInt("_DstBlend", (int) BlendMode.OneMinusSrcAlpha);
                            SetInt("_DstBlendAlpha", (int) BlendMode.OneMinusSrcAlpha);
                            SetKeyword("_ALPHAPREMULTIPLY_ON", false);
                            break;
                        case BlendingMode.Premultiply:
                            SetInt("_SrcBlend", (int) BlendMode.One);
                            SetInt("_SrcBlendAlpha", (int) BlendMode.One);
                            SetInt("_DstBlend", (int) BlendMode.OneMinusSrcAlpha);
                            SetInt("_DstBlendAlpha", (int) BlendMode.OneMinusSrcAlpha);
                            SetKeyword("_ALPHAPREMULTIPLY_ON", true);
                            break;
                        case BlendingMode.Additive:
                            SetInt("_SrcBlend", (int) BlendMode.One);
                            SetInt("_SrcBlendAlpha", (int) BlendMode.One);
                            SetInt("_DstBlend", (int) BlendMode.One);
                            SetInt("_DstBlendAlpha", (int) BlendMode.One);
                            SetKeyword("_ALPHAPREMULTIPLY_ON", false);
                            break;
                        case BlendingMode.Multiply:
                            SetInt("_SrcBlend", (int) BlendMode.DstColor);
                            SetInt("_SrcBlendAlpha", (int) BlendMode.DstColor);
                            SetInt("_DstBlend", (int) BlendMode.Zero);
                            SetInt("_DstBlendAlpha", (int) BlendMode.Zero);
                            SetKeyword("_ALPHAPREMULTIPLY_ON", false);
                            break;
                    }
                }

                // The cutoff value is interpolated, and only if the material has _Cutoff, while
                // clipping is switched at once: 0 turns _AlphaClip and _ALPHATEST_ON off, and any
                // value above 0 such as 0.5 turns both on.
                if (configuration.AlphaThreshold.HasValue)
                {
                    var on = configuration.AlphaThreshold.Value > 0;
                    
                    SetupFloat("_Cutoff", configuration.AlphaThreshold.Value);

                    _revertAction.PreserveFloat("_AlphaClip");
                    _material.SetFloat("_AlphaClip", on?1:0);
                    SetKeyword("_ALPHATEST_ON", on);
                }
                


                // Written last, so it wins over the queue picked by the surface or blending
                // settings; for example, a transparent surface with SortingOrder 4000 ends up at
                // 4000.
                if (configuration.SortingOrder.HasValue)
                {
                    SetQueue(configuration.SortingOrder.Value);
                }
            }

            /// <summary>
            /// Each immediate setter follows the same order: preserve the current value in the
            /// revert action, then write the new one.
            /// </summary>
            private void SetShaderPass(string name, bool on)
            {
                _revertAction.PreserveShaderPass(name);
                _material.SetShaderPassEnabled(name, on);
            }

            private void SetQueue(int val)
            {
                _revertAction.PreserveQueue();
                _material.renderQueue = val;
            }
            
            
            private void SetKeyword(string name, bool on)
            {
                _revertAction.PreserveKeyword(name);
                if (on)
                {
                    _material.EnableKeyword(name);
                }
                else
                {
                    _material.DisableKeyword(name);
                }
            }
            
            private void SetTag(string name, string val)
            {
                _revertAction.PreserveTag(name);
                _material.SetOverrideTag(name, val);
            }
            
            private void SetInt(string name, int val)
            {
                _revertAction.PreserveInt(name);
                _material.SetInt(name, val);
            }


            /// <summary>
            /// Only adds an entry when a target is given; startValue is the material's current
            /// tiling or offset, passed in by the caller.
            /// </summary>
            void SetupVector2Action(Vector2? targetValue, Vector2 startValue, Action<Material, Vector2> action )
            {
                if (targetValue.HasValue)
                {
                    _revertAction.PreserveVector2Action(startValue, action);
                    _vectorValues.Add((startValue, targetValue.Value, action));
                }
            }

            void SetupKeyword(string keywordName, bool? on)
            {
                if (on.HasValue)
                {
                    _revertAction.PreserveKeyword(keywordName);
                    if (on.Value)
                    {
                        _material.EnableKeyword(keywordName);
                    }
                    else
                    {
                        _material.DisableKeyword(keywordName);
                    }
                }
            }

            /// <summary>
            /// Floats the shader does not expose are skipped silently, so no revert entry is
            /// created for them either.
            /// </summary>
            void SetupFloat(string floatName, float? newValue)
            {
                if(!_material.HasProperty(floatName))
                    return;
                
                if (newValue.HasValue)
                {
                    var startVal = _material.GetFloat(floatName);
                    _revertAction.PreserveFloat(floatName);
                    _floatValues.Add((floatName, startVal, newValue.Value));
                }
            }

            /// <summary>
            /// Takes a Color directly, unlike SetupColor32, which is used for the base colour.
            /// </summary>
            void SetupColor(string colorName, Color? color)
            {
                if (color.HasValue)
                {
                    var startVal = _material.GetColor(colorName);
                    _revertAction.PreserveColor(colorName);
                    _colorValues.Add((colorName, startVal, color.Value));
                }
            }

            void SetupColor32(string colorName, Color32? color)
            {
                if (color.HasValue)
                {
                    var startVal = _material.GetColor(colorName);
                    _revertAction.PreserveColor(colorName);
                    _colorValues.Add((colorName, startVal, color.Value));
                }
            }

            /// <summary>
            /// Writes every stored property at the given progress, and each Lerp clamps progress to
            /// 0..1; for example, Metallic from 0.2 to 1 at progress 0.5 becomes 0.6.
            /// </summary>
            public void UpdateProgressNoBackwards(float progress)
            {
                foreach (var (prop, from, to) in _colorValues)
                {
                    var val = Color.Lerp(from, to, progress);
                    _material.SetColor(prop, val);
                }

                foreach (var (prop, from, to) in _floatValues)
                {
                    var val = Mathf.Lerp(from, to, progress);
                    _material.SetFloat(prop, val);
                }

                foreach (var (from, to, action) in _vectorValues)
                {
                    var val = Vector2.Lerp(from, to, progress);
                    action?.Invoke(_material, val);
                }
            }

            
        }
        
        #endregion
        
        
        #region Setup and Execution

        /// <summary>
        /// Entry point for the handler: gets a controller component on the target and starts it,
        /// returning it so later progress calls can reach it.
        /// </summary>
        public static MaterialController Setup(GameObject target, MaterialConfigurationAction configuration, ProcedurePlayer procedurePlayer, System.Threading.CancellationToken finishQuickly, bool useProgress, Action complete)
        {
            MaterialController materialController = target.EnsureNonDisabledComponent<MaterialController>();
            materialController.Begin(configuration, procedurePlayer, finishQuickly, useProgress, complete);
            return materialController;
        }

        /// <summary>
        /// Must run before StartLerp or UpdateProgress, because it creates the manipulator those
        /// methods use.
        /// </summary>
        private void Begin(MaterialConfigurationAction configuration, ProcedurePlayer procedurePlayer, System.Threading.CancellationToken finishQuickly, bool useProgress, Action complete)
        {
            // On a component that already ran, this renders the old run's end state and fires its
            // callback before the fields are replaced; on a fresh component it does nothing
            // because _materialController is still null.
            End(false); //Cleans up the previous controller if it's still running, then sets up a blank slate
            _materialController = this;
            _playBackwards = false;
            _finishQuickly = finishQuickly;
            _complete = complete;
            
            Renderer renderer = GetComponent<Renderer>();
            if (renderer == null)
            {
                Debug.LogError($"Tried to modify material on object {gameObject.name} without a renderer");
                End(true);
                return;
            }

            var materials = ImageController.GetMaterialsWithOldName(renderer);

            // Quick autoplay zeroes the duration only for non-looping modes, so loops still
            // animate.
            _mode = configuration.Mode.GetValueOrDefault();
            _loop = configuration.HasLoop();
            _duration = configuration.Duration??0;
            if (procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick && !_loop)
            {
                _duration = 0;
            }

            var submeshIndex = configuration.SubMesh ?? 0;
            if (submeshIndex < 0 || submeshIndex >= materials.Length)
            {
                Debug.LogError($"[{nameof(MaterialController)}] Tried to modify submesh {submeshIndex}, but renderer only has {materials.Length} materials.");
                End(true);
                return;
            }

            _material = materials[submeshIndex];
            _materialManipulator = new MaterialManipulator(_material);

            //_material is the live material in the scene that we are editing.  We want to preserve the important
            //properties that we alter, so they can be reverted.
            _materialManipulator.PrepareForAnimation(configuration, new RevertMaterialConfigurationAction(renderer, submeshIndex ));
            
            // With progress control the changes are prepared but not animated; the handler then
            // calls UpdateProgress, End or StartLerp.
            if(useProgress)
                return;

            //Fire the action
            if ((Mathf.Approximately(_duration, 0) || procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick) && !_loop || finishQuickly.IsCancellationRequested)
            {
                End(true);
            }
            else
            {
                StartLerp();
            }
        }

        /// <summary>
        /// If the GameObject is inactive, the change is completed at its end state instead of being
        /// animated.
        /// </summary>
        public void StartLerp()
        {
            if (gameObject.activeSelf)
            {
                CoroutineRunner.StartCoroutine(Lerp(_duration), this);
            }
            else
            {
                End(true);
            }
        }

        /// <summary>
        /// cleanup true also destroys the component; Begin passes false so the component keeps
        /// running for the new configuration.
        /// </summary>
        public void End(bool cleanup)
        {
            if (_materialController == null)
            {
                //This can potentially end up being called a second time, if we get a cancelation signal while the object is being destroyed (!)
                //Don't close the action twice.
                return; 
            }

            //Ensure the coroutine is stopped.  Otherwise it could try to call back to the Old material controller after its been deleted.
            CoroutineRunner.StopAllCoroutines(this);
            //End states should always be rendered
            UpdateProgressNoBackwards(1);
            
            // The field is cleared before the callback runs, so an End reached again from inside
            // the callback finds nothing to fire.
            var completeCopy = _complete;
            _complete = null; //Ensure we only fire this once
            if (completeCopy != null)
            {
                completeCopy();
            }

            if (cleanup)
            {
                Destroy(this);
            }
        }

        private void OnDestroy()
        {
            //Ensure that we no longer run via coroutine if the manager destroyed us itself.
            CoroutineRunner.StopAllCoroutines(this);
        }

        /// <summary>
        /// While playing backwards, progress 0.3 is applied as 0.7.
        /// </summary>
        public void UpdateProgress(float progress)
        {
            //_playBackwards is for edge cases where the object is animated somewhere in the Middle of a progress control.
            if (_playBackwards)
            {
                progress = 1 - progress;
            }
            UpdateProgressNoBackwards(progress );
        }

        /// <summary>
        /// Does nothing before Begin has created a manipulator.
        /// </summary>
        public void UpdateProgressNoBackwards(float progress)
        {
            _materialManipulator?.UpdateProgressNoBackwards(progress);
        }

        /// <summary>
        /// Advances time each frame until duration is reached; cancellation stops a non-looping run
        /// early, but a looping run ignores it and continues until stopped. With duration 2 and 0.5
        /// s frames, progress goes 0.25, 0.5, 0.75, 1, then End(true) runs.
        /// </summary>
        private IEnumerator Lerp( float duration)
        {
            float time = 0;
            while (time < duration && (!_finishQuickly.IsCancellationRequested || _loop))
            {
                time += Time.deltaTime;

                float progress = time / duration;
                if (duration == 0)
                {
                    progress = 1;
                }
                UpdateProgress( progress);

                // On a wrap, time 2.1 with duration 2 becomes 0.1. Loop restarts from the start
                // values, and PingPong flips direction so the next pass runs back toward the
                // start.
                if (time >= duration && _loop)
                {
                    if (_mode == ConfigurationAction.WrapMode.PingPong)
                    {
                        _playBackwards = !_playBackwards;
                    }
                    time = Mathf.Repeat(time, duration);
                }
                yield return null;
            }

            End(true);
        }
        #endregion
        
    }
}
