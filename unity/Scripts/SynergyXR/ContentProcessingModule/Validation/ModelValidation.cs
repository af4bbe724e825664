using SynergyXR.ContentProcessingModule.ContentMetadata;

namespace SynergyXR.ContentProcessingModule.Validation
{
    /// <summary>
    /// Checks a model file before import, and its measured metadata: a model that could not be
    /// measured, or has more triangles than the limits' maximum, is refused.
    /// </summary>
    public class ModelValidation : FileValidation
    {
        public ModelValidation(ModelValidationConstants constants) : base(constants) { }

        public ValidationResult ImportValidateMetadata(ModelMetadata metadata, ModelLimits limits)
        {
            var result = new ValidationResult();
            if (metadata == null)
            {
                result.Errors.Add("The model could not be analyzed.");
                return result;
            }
            if (limits?.MaxTriangleCnt != null && metadata.TriangleCount > limits.MaxTriangleCnt)
            {
                result.Errors.Add($"The model has {metadata.TriangleCount:N0} triangles; no more than {limits.MaxTriangleCnt:N0} can be imported.");
            }
            return result;
        }
    }
}
