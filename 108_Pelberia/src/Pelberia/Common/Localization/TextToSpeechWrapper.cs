/*
 * Turns text into speech by wrapping it in SSML and sending it through the storage manager's
 * text-to-speech request, which returns raw 48 kHz 16-bit mono PCM bytes or an error.
 * ConvertRawToOgg passes such a file to AudioService.ConvertPCMToOgg with the matching 48000 rate.
 * The requested format and that rate must change together. VoiceDescription is a plain holder for
 * voice metadata with a tab-separated summary.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Common.Setup;
using UnityEngine;
using BelvoTo.InternalBackend;

namespace Pelberia.Common.Localization
{
    public static class TextToSpeechWrapper
    {
        /// <summary>
        /// Returns the audio bytes and null, or the error text; the text is escaped before it is
        /// placed into SSML, so characters like &lt; or &amp; are read as text.
        /// </summary>
        public static async Task<(byte[], string)> TextToSpeech(string text, string languageCode, string voiceShortName = null)
        {
            // Only null selects the fallback voice; an empty string is inserted as is.
            if(voiceShortName == null)
                voiceShortName = "en-US-EmmaMultilingualNeural"; // default voice
            
            // Only the spoken text is escaped. The language code and voice name are placed into
            // attributes as given, so they must be plain identifiers such as en-US.
            var ssmlText = "<speak version='1.0' xml:lang='" + languageCode + "'>" +
                                    "<voice name='" + voiceShortName + "'>" +
                                    "<lang xml:lang=\"" + languageCode + "\">" +
                                    System.Security.SecurityElement.Escape(text) +
                                    "</lang>" +
                                    "</voice>" +
                                    "</speak>";


            // Headerless PCM at 48 kHz. ConvertRawToOgg assumes exactly this rate.
            var outputFormat = "raw-48khz-16bit-mono-pcm";
            byte[] resultBytes = null;
            string errorMessage = null;

            var storageManager = CommonSetupScript.StaticReference.ContentSystemManager.StorageManager;
            Debug.Log("ssmlText :'" + ssmlText + "'\noutputFormat '" + outputFormat + "'");
            
            // Sent at above-normal priority through the shared storage manager.
            var (bytes, error) = await storageManager.RunTextToSpeechRequest(ssmlText, outputFormat, OperationPriority.AboveNormal);
            resultBytes = bytes;
            // A null error gives a null message, so a null second item means success.
            errorMessage = error?.ToString();
            
            return (resultBytes, errorMessage);
        }

        public static async Task<string> ConvertRawToOgg(string inputFile, string outputFile)
        {
            // Must match the 48khz in the output format requested by TextToSpeech.
            var sampleRateForAudioType = 48000;
            return await AudioService.ConvertPCMToOgg(inputFile, outputFile, sampleRateForAudioType);
        }
    }

    /// <summary>
    /// Voice metadata with every value kept as text, including numeric-looking ones such as
    /// SampleRateHertz and WordsPerMinute.
    /// </summary>
    public class VoiceDescription
    {
        public string Name;
        public string DisplayName;
        public string LocalName;
        public string ShortName;
        public string Gender;
        public string Locale;
        public string LocaleName;
        public List<string> SecondaryLocaleList;
        public List<string> StyleList;
        public string SampleRateHertz;
        public string VoiceType;
        public string Status;
        public List<string> RolePlayList;
        public Dictionary<string, string> ExtendedPropertyMap;
        public string WordsPerMinute;

        public override string ToString()
        {
            // One tab-separated line of name, gender, locale, locale name and words per minute.
            return Name + "\t" + Gender+ "\t" + Locale + "\t" + LocaleName + "\t" + WordsPerMinute;
        }
    }
}
