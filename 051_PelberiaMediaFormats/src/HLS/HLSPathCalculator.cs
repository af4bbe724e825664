/*
 * Loads named path templates for HLS video and audio playlists and segments from a configuration
 * text, falling back to an embedded resource when none is passed. Lines starting with // are
 * removed first, then each [pathTemplate:Name]...[/pathTemplate] block is matched and its body is
 * stored in the field for that name.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Pelberia.Media.Formats.Common;

namespace Pelberia.Media.Formats.HLS
{
    public class HLSPathCalculator
    {
        #region Properties
        
        private string _videoPlaylistFileName;
        private string _videoPlaylistDirectory;
        private string _audioPlaylistFileName;
        private string _audioPlaylistDirectory;
        private string _videoSegmentPath;
        private string _audioSegmentPath;

        /// <summary>
        /// Applied with Multiline, this matches any whole line starting with //; the line's text is
        /// cleared but its line break stays.
        /// </summary>
        private static string _commentRegex = @"^//.*$";
        /// <summary>
        /// Group 1 is the name and group 2 the lazily matched body, so each block ends at its own
        /// closing tag. For example, "[pathTemplate:X]\r\nabc\r\n[/pathTemplate]" gives body "abc",
        /// because one optional line break after and before the tags is dropped.
        /// </summary>
        private static Regex _pathTemplateRegex = new Regex(@"\[pathTemplate:([A-Za-z0-9_]+)\][\r]?[\n]?(.*?)[\r]?[\n]?\[/pathTemplate\]", RegexOptions.Singleline);

        #endregion Properties

        #region Constructors

        public HLSPathCalculator(string templatesConfig = null)
        {
            // Only null selects the embedded default; an empty string is parsed as given.
            if (templatesConfig == null)
            {
                templatesConfig = ResourceReader.ReadResource("Synergy.Media.Formats.HLS.DefaultTemplates.HLSDefaultPathTemplates.txt");
            }

            if (templatesConfig == null)
            {
                throw new ArgumentException("Can't find path template configuration.");
            }
            
            templatesConfig = Regex.Replace(templatesConfig, _commentRegex, "", RegexOptions.Multiline);
            // Names other than the six below are ignored, a repeated name keeps the later block,
            // and a name with no block leaves its field null.
            foreach (Match pathMatch in _pathTemplateRegex.Matches(templatesConfig))
            {
                if (pathMatch.Success && pathMatch.Groups.Count == 3)
                {
                    if (pathMatch.Groups[1].Value == "VideoPlaylistDirectory")
                    {
                        _videoPlaylistDirectory = pathMatch.Groups[2].Value;
                    }

                    if (pathMatch.Groups[1].Value == "VideoPlaylistFileName")
                    {
                        _videoPlaylistFileName = pathMatch.Groups[2].Value;
                    }

                    if (pathMatch.Groups[1].Value == "AudioPlaylistDirectory")
                    {
                        _audioPlaylistDirectory = pathMatch.Groups[2].Value;
                    }

                    if (pathMatch.Groups[1].Value == "AudioPlaylistFileName")
                    {
                        _audioPlaylistFileName = pathMatch.Groups[2].Value;
                    }

                    if (pathMatch.Groups[1].Value == "VideoSegmentPath")
                    {
                        _videoSegmentPath = pathMatch.Groups[2].Value;
                    }

                    if (pathMatch.Groups[1].Value == "AudioSegmentPath")
                    {
                        _audioSegmentPath = pathMatch.Groups[2].Value;
                    }
                }
            }
        }

        #endregion Constructors

        #region Public methods
        
        public bool CheckPaths(HLSMasterPlaylist masterPlaylist, List<HLSMediaPlaylist> mediaPlaylists, Dictionary<string, string> additionalproperties = null)
        {
            return false;
        }
        #endregion Public methods
    }
}
