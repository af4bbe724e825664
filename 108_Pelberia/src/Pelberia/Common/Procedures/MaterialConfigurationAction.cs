/*
 * Defines the editor-facing, JSON-serialized settings for a step that changes one material slot of
 * a named object, and the handler that carries them out. Any nullable setting left null is
 * skipped, so only filled-in values touch the material. At play time the handler looks up the
 * target and hands the whole configuration to MaterialController, whose completion callback
 * resolves the step. When progress is driven from outside, UpdateProgress either forwards it or
 * starts the timed animation once a threshold is crossed. SilentExecute applies the same changes
 * synchronously at a given progress and adds a revert action to the record so the change can be
 * rolled back.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelberia.Common.JsonEditor;
using Photon.Pun;
using Pelberia.Common;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Procedures;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Change Material", "ChangeMaterial")]
    public class MaterialConfigurationAction: ConfigurationAction
    {
        [DisplayTitle("Object")]
        [HideNullOption]
        [Tooltip("Name of the object to change material values of")]
        public string Target = "";

        /// <summary>
        /// Indexes the renderer's materials array; null is treated as 0, and an out-of-range index
        /// is logged or reported as an error rather than clamped.
        /// </summary>
        [DisplayTitle("Material")]
        [HideNullOption]
        [Tooltip("Which sub-mesh of the target to make the changes to")]
        public int? SubMesh = 0;
        
        /// <summary>
        /// A null Mode is read as the enum's zero value, both in HasLoop and in MaterialController.
        /// </summary>
        [HideNullOption]
        [Tooltip("If you set a duration, this will treat the fade in/out effect as an animation; play once, loop or pingpong")]
        [JsonConverter(typeof(StringEnumConverter))]
        public WrapMode? Mode = WrapMode.Once;
        
        [Tooltip("Desired base color of the target. RGBA. Must set surface type to transparent to use alpha")]
        public Color32? BaseColor = null;

        /// <summary>
        /// Null or 0 applies the change at once unless the mode loops.
        /// </summary>
        [RangeAndChange(0, float.MaxValue, 1)]
        [Tooltip("Add a timeframe for the configuration. This adds a fade-in and out effect, animating the change")]
        public float? Duration = null;

        [Advanced]
        [RangeAndChange(0, 1, 0)]
        [Tooltip("Adjust the metallic properties of the material")]
        public float? Metallic = null;

        [Advanced]
        [RangeAndChange(0, 1, 0)]
        [Tooltip("Adjust the smoothness/reflectiveness properties of the material")]
        public float? Smoothness = null;

        [Advanced]
        [Tooltip("Normal map strength; only visible if the material has a normal map")]
        public float? NormalScale = null;
        
        [Advanced]
        [RangeAndChange(0.005f, 0.08f, 0)]
        [Tooltip("Height map strength; only visible if the material has a height map")]
        public float? HeightScale = null;
        
        [Advanced]
        [RangeAndChange(0, 1, 0)]
        [Tooltip("AO/occlusion map strength; only visible if the material has an occlusion map")]
        public float? OcclusionStrength = null;
        
        
        [Advanced]
        [Tooltip("Emission HDR color value for the material. RGBA")]
        public Color? EmissionHdrColor = null;

        [Advanced]
        [Tooltip("Tiling value of the main texture.")]
        public Vector2? Tiling = null;

        [Advanced]
        [Tooltip("Offset value of the main texture.")]
        public Vector2? Offset = null;
        
        [Advanced]
        [Tooltip("Set if the material should be opaque, or have transparent properties. Default is opaque")]
        [JsonConverter(typeof(StringEnumConverter))]
        public SurfaceType? SurfaceType = null;
        
        [Advanced]
        [Tooltip("How should the colors of the material be blended with the background. Requires surface type = transparent")]
        [JsonConverter(typeof(StringEnumConverter))]
        public BlendingMode? BlendingMode = null;
        
        [Advanced]
        [RangeAndChange(0, 1)]
        [Tooltip("Specifies a cutoff point, where any alpha point below the threshold is not rendered, and any above is fully opaque")]
        public float? AlphaThreshold = null;
        
        /// <summary>
        /// Applied after SurfaceType and BlendingMode, so it overrides the render queue those
        /// settings pick.
        /// </summary>
        [Advanced]
        [RangeAndChange(0, 5000)]
        [Tooltip("Sets the drawing order for this object. Higher numbers are drawn in front. Typical values: 2000 for solid objects, 3000 for transparent objects, 4000 to draw on top of everything")]
        public int? SortingOrder = null;

        /// <summary>
        /// Write-only and read only from JSON: a true value maps to Mode = Loop, while false or
        /// null leaves Mode as it is.
        /// </summary>
        [HideInEditor]
        [Obsolete]
        [JsonProperty] 
        private bool? Loop
        {
            set
            {
                if (value.HasValue && value.Value)
                {
                    Mode = WrapMode.Loop;
                }
            }
        }

        //This prevents the copyvalues action from copying the handler at runtime.
        public MaterialConfigurationAction Clone()
        {
            // Shallow copy: value fields such as the nullable colours, floats and vectors are
            // copied, and the Target string reference is shared.
            return (MaterialConfigurationAction) this.MemberwiseClone();
        }

        public override ConfigurationActionType Type => ConfigurationActionType.Material;
        public override Type GetHandler()
        {
            return typeof(MaterialConfigurationHandler);
        }

        /// <summary>
        /// True whenever Mode is anything but the enum's zero value; a null Mode falls back to that
        /// zero value and so counts as not looping.
        /// </summary>
        public override bool HasLoop()
        {
            return Mode.GetValueOrDefault() != default(WrapMode);
        }

        public override bool CanProgress => true;
    }
    
    public class MaterialConfigurationHandler : BaseConfigurationActionHandler
    {
        public MaterialConfigurationAction Configuration;
        private MaterialController _materialController;
        /// <summary>
        /// Guards the threshold start in UpdateProgress so StartLerp runs at most once for this
        /// handler.
        /// </summary>
        private bool _progressActionFired = false;
        
        protected override async System.Threading.Tasks.Task InvokeAction(ProcedurePlayer procedurePlayer)
        {
            var obj = procedurePlayer.ReferenceManager.GetGameObject(Configuration.Target, false);
            if (obj == null)
            {
                // The step resolves as failed and no controller is created, so later
                // UpdateProgress calls do nothing.
                TaskCompletionSource.SetResult(false);
                return;
            }

            // The callback can run before Setup returns, for example when the renderer is missing
            // or the change is instant, so the task may already be resolved when
            // _materialController is assigned.
            _materialController = MaterialController.Setup(obj, Configuration, procedurePlayer, FinishQuickly, UseProgress, () =>
            {
                TaskCompletionSource.SetResult(true);
            });
        }

        public MaterialConfigurationHandler(MaterialConfigurationAction configurationAction) : base(configurationAction)
        {
            Configuration = configurationAction;
        }

        public override void UpdateProgress(float progress, bool completeInstantly)
        {
            if (_materialController != null)
            {
                // With OnProgressFireValue 0.5, progress 0.3 does nothing, 0.6 starts the timed
                // animation, and 0.9 does nothing more because the flag is already set.
                if (Configuration.OnProgressFireValue.HasValue)
                {
                    //Check to see if user progress value is reached
                    if (progress >= Configuration.OnProgressFireValue.Value && !_progressActionFired)
                    {
                        _materialController.StartLerp();
                        _progressActionFired = true;
                    }
                }
                else
                {
                    //fire animations as normal
                    if (completeInstantly)
                        _materialController.End(true);
                    else
                        _materialController.UpdateProgress(progress);
                }
            }
        }
        
        /// <summary>
        /// Returns null on success or a message describing why the change could not be applied.
        /// </summary>
        public override string SilentExecute(ProcedurePlayer player, RevertRecord record, float progress )
        {
            var obj = player.ReferenceManager.GetGameObject(Configuration.Target, silent: true);
            if (obj == null)
            {
                return $"Could not find target {Configuration.Target}";
            }
            var rend = obj.GetComponent<Renderer>();
            if (rend == null)
            {
                return $"There is no renderer";
            }
            var materials = ImageController.GetMaterialsWithOldName(rend);
            if (materials == null)
            {
                return $"Renderer has no materials";
            }

            var submeshIndex = Configuration.SubMesh ?? 0;
            // For example, SubMesh 3 on a renderer with 2 materials returns "SubMesh 3 out of
            // range 0 to 1".
            if (submeshIndex < 0 || submeshIndex >= materials.Length)
            {
                return $"SubMesh {submeshIndex} out of range 0 to {materials.Length - 1}";
            }

            // Created before anything changes so the manipulator can store each original value in
            // it as it edits the material.
            var revertAction = new RevertMaterialConfigurationAction(rend, submeshIndex);
            //Modify the material as the config dictates
            var submeshMaterial = materials[submeshIndex];
            var materialManipulator = new MaterialController.MaterialManipulator(submeshMaterial);
            materialManipulator.PrepareForAnimation(Configuration, revertAction);
            record.RollbackActions.Add(revertAction);
            // Settings that are not interpolated were already written by PrepareForAnimation; this
            // call sets colours, floats and vectors at the given progress.
            materialManipulator.UpdateProgressNoBackwards(progress);
            materials[submeshIndex] = materialManipulator.Material;
            rend.materials = materials;//We have to reassign this because we modified a copy of it (eep)

            return null;
        }

    }
}
