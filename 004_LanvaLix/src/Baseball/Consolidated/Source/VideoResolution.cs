/*
 * Video frame width and height as integers.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;


namespace LanvaLix.Baseball.Consolidated.Source
{
    public class VideoResolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
