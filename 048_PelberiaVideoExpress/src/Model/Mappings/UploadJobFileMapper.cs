/*
 * Copies an upload job file record into an UploadFileDTO, narrowing both ids to int; the list
 * version maps each element in turn.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Video.Express.Models;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Mappings
{
    public static class UploadJobFileMapper
    {
        public static UploadFileDTO ToUploadFileDTO(this UploadJobFile uploadFile)
        {
            // A null record maps to null, so ToUploadFileDTOs keeps a null entry for each null
            // element.
            if (uploadFile == null) return null;
            return new UploadFileDTO()
            {
                UploadFileID = (int)uploadFile.UploadFileId,
                UploadJobID = (int)uploadFile.UploadJobId,
                OriginalPath = uploadFile.OriginalPath,
                FileSize = uploadFile.FileSize,
                FileName = uploadFile.FileName
            };
        }

        public static List<UploadFileDTO> ToUploadFileDTOs(this IEnumerable<UploadJobFile> uploadFiles)
        {
            return uploadFiles.Select(ToUploadFileDTO).ToList();
        }
    }
}
