/*
 * Extends Unity's CanvasScaler so that, with custom physical scaling enabled,
 * constant-physical-size mode scales against a configured target DPI; otherwise the stock
 * behaviour runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.JsonEditor
{
    /**
     * Fixed CanvasScaler which can use DPI values > 96 properly
     */
    public class BetterCanvasScaler : CanvasScaler
    {
        [SerializeField]
        private float _customPhysicalTargetDPI = 144;
        
        [SerializeField]
        private bool _customPhysicalScaling = false;

        protected override void HandleConstantPhysicalSize()
        {
            if (!_customPhysicalScaling)
            {
                base.HandleConstantPhysicalSize();
                return;
            }
            
            // The reference DPI is fixed at 96, so a target of 144 gives a scale factor of 96 /
            // 144 ≈ 0.667, and reference pixels per unit are multiplied by 144 /
            // m_DefaultSpriteDPI.
            float dpi = 96;
            float referenceDpi = dpi == 0 ? m_FallbackScreenDPI : dpi;
            float targetDPI = _customPhysicalTargetDPI;
            SetScaleFactor(referenceDpi / targetDPI);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit * targetDPI / m_DefaultSpriteDPI);
        }
    }
}
