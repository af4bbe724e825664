using System.IO;
using System.Linq;

namespace SynergyXR.ContentProcessingModule.Validation
{
    /// <summary>
    /// Checks a file before it is imported: that it exists and is not empty, has one of the allowed
    /// extensions and is not larger than allowed.
    /// </summary>
    public abstract class FileValidation
    {
        private readonly FileValidationConstants _constants;

        protected FileValidation(FileValidationConstants constants)
        {
            _constants = constants ?? new FileValidationConstants();
        }

        public ValidationResult ImportValidateFile(string filePath)
        {
            var result = new ValidationResult();
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                result.Errors.Add($"The file {Path.GetFileName(filePath)} could not be found.");
                return result;
            }
            var extension = Path.GetExtension(filePath).ToLowerInvariant();
            if (_constants.FileExtensions != null && _constants.FileExtensions.Count > 0 &&
                !_constants.FileExtensions.Any(allowed => allowed.ToLowerInvariant() == extension))
            {
                result.Errors.Add($"Files of type {extension} are not supported ({string.Join(", ", _constants.FileExtensions)}).");
            }
            var size = new FileInfo(filePath).Length;
            if (size == 0)
            {
                result.Errors.Add("The file is empty.");
            }
            else if (_constants.MaxFileSizeMb != null && size > (long)_constants.MaxFileSizeMb.Value * 1024 * 1024)
            {
                result.Errors.Add($"The file is larger than {_constants.MaxFileSizeMb} MB.");
            }
            return result;
        }
    }

    public class ImageValidation : FileValidation
    {
        public ImageValidation(FileValidationConstants constants) : base(constants) { }
    }

    public class VideoValidation : FileValidation
    {
        public VideoValidation(FileValidationConstants constants) : base(constants) { }
    }

    public class AudioValidation : FileValidation
    {
        public AudioValidation(FileValidationConstants constants) : base(constants) { }
    }

    public class DocumentValidation : FileValidation
    {
        public DocumentValidation(FileValidationConstants constants) : base(constants) { }
    }
}
