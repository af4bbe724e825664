using System.Collections.Generic;

namespace SynergyXR.ContentProcessingModule.Validation
{
    /// <summary>
    /// The limits content is checked against, as the backend's settings give them
    /// ("validation-constants"); the values set here stand until those are read.
    /// </summary>
    public class ValidationConstants
    {
        public ModelValidationConstants ModelValidation = new ModelValidationConstants();
        public FileValidationConstants ImageValidation = new FileValidationConstants
        {
            FileExtensions = new List<string> { ".png", ".jpg", ".jpeg", ".ktx2" }, MaxFileSizeMb = 50,
        };
        public FileValidationConstants VideoValidation = new FileValidationConstants
        {
            FileExtensions = new List<string> { ".mp4" }, MaxFileSizeMb = 2048,
        };
        public FileValidationConstants AudioValidation = new FileValidationConstants
        {
            FileExtensions = new List<string> { ".ogg", ".wav", ".mp3" }, MaxFileSizeMb = 200,
        };
        public FileValidationConstants DocumentValidation = new FileValidationConstants
        {
            FileExtensions = new List<string> { ".pdf" }, MaxFileSizeMb = 200,
        };
        public ProcedureValidationConstants ProcedureValidation = new ProcedureValidationConstants();
        public SpaceValidationConstants SpaceValidation = new SpaceValidationConstants();
    }

    /// <summary>What a file must be to be imported: one of the extensions, no larger than the size.</summary>
    public class FileValidationConstants
    {
        public List<string> FileExtensions = new List<string>();
        public int? MaxFileSizeMb;
    }

    public class ModelValidationConstants : FileValidationConstants
    {
        public ModelLimits DefaultLimits = new ModelLimits();

        public ModelValidationConstants()
        {
            FileExtensions = new List<string> { ".glb" };
            MaxFileSizeMb = 1024;
        }
    }

    /// <summary>The most one model should need; more gives warnings, and more than the maximum refuses the import.</summary>
    public class ModelLimits
    {
        public int? MemoryEstimateMb = 250;
        public int? TriangleCnt = 1000000;
        public int? DrawCalls = 500;
        public int? MaxTriangleCnt = 20000000;
    }

    public class ProcedureValidationConstants
    {
        public ProcedureLimits DefaultLimits = new ProcedureLimits();
    }

    public class ProcedureLimits
    {
        public int? MemoryEstimateMb = 1500;
        public int? DownloadSizeMb = 1000;
        public int? TriangleCnt = 3000000;
        public int? DrawcallCnt = 1000;
    }

    public class SpaceValidationConstants
    {
        public SpaceLimits DefaultLimits = new SpaceLimits();
    }

    public class SpaceLimits
    {
        public WarningErrorValues<int?> MemoryEstimateMb = new WarningErrorValues<int?>(1500, 3000);
        public WarningErrorValues<int?> DownloadSizeMb = new WarningErrorValues<int?>(1000, 2000);
        public WarningErrorValues<int?> DrawcallCnt = new WarningErrorValues<int?>(1000, 2000);
        public WarningErrorValues<int?> TriangleCnt = new WarningErrorValues<int?>(3000000, 6000000);
        public WarningErrorValues<int?> Fps = new WarningErrorValues<int?>(45, 30);
    }
}
