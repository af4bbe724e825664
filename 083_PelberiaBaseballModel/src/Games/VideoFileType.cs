
/*
 * Names a video's file format; Unknown is the zero default value.
 */
namespace Pelberia.Baseball.Model.Games
{   
    public enum VideoFileType 
    { 
        Unknown, 
        Mp4, 
        Hls,
        HyperAsset
    }
}
