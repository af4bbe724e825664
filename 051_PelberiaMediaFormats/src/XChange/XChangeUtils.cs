/*
 * Turns SportsMXFData XML text into objects and back, and merges the plays of several documents
 * into one list ordered by FullSequence. XChangeSerializer wraps XmlSerializer over in-memory
 * strings. XChangeUtils passes each string through it, then walks every Play of every document and
 * pairs it with its source document in an XChangePlay. FullSequence must be unique across all
 * inputs, and the first repeat aborts the whole call with an ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Media.Formats.XChange
{
    /// <summary>
    /// Pairs a play with the document it came from, so game and document metadata stay reachable
    /// after plays from many documents are merged.
    /// </summary>
    public class XChangePlay
    {
        public SportsMXFData XChange { get; set; }
        public Play Play { get; set; }
    }

    public class XChangeSerializer
    {
        /// <summary>
        /// Builds a new XmlSerializer on each call and reads the whole string. Malformed XML, or a
        /// root element other than SportsMXFData, makes Deserialize throw.
        /// </summary>
        public SportsMXFData Deserialize(string content)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(SportsMXFData));
            SportsMXFData data = null;
            using (System.IO.StringReader sr = new System.IO.StringReader(content))
                data = (SportsMXFData)serializer.Deserialize(sr);
            return data;
        }
        /// <summary>
        /// Writes to a StringWriter, whose encoding is UTF-16, so the XML declaration in the result
        /// names utf-16.
        /// </summary>
        public string Serialize(SportsMXFData data)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(SportsMXFData));
            string content = null;
            using (System.IO.StringWriter sr = new System.IO.StringWriter())
            {
                serializer.Serialize(sr, data);
                content = sr.ToString();
            }
            return content;
        }

    }

    public static class XChangeUtils
    {
        public static  List<XChangePlay> ExtractPlaysInOrder(IEnumerable<string> xChangeContents)
        {
            var serializer = new XChangeSerializer();
            // Select is lazy, so each string is parsed only when the other overload reaches it,
            // and a parse failure surfaces from inside that loop.
            return ExtractPlaysInOrder(xChangeContents.Select(c => serializer.Deserialize(c)));
        }

        /// <summary>
        /// Collects plays document by document, rejects any repeated FullSequence, then sorts. For
        /// example, document A with plays 5 and 2 plus document B with play 3 yields 2, 3, 5, each
        /// still linked to its own document.
        /// </summary>
        public static List<XChangePlay> ExtractPlaysInOrder(IEnumerable<SportsMXFData> xChanges)
        {
            var plays = new List<XChangePlay>();
            var sequences = new HashSet<int>();
            foreach (var xChange in xChanges)
            {
                foreach (var play in xChange.Plays.Play)
                {
                    var xChangePlay = new XChangePlay();
                    xChangePlay.XChange = xChange;
                    xChangePlay.Play = play;

                    // A repeat throws before anything is returned, so the caller gets either every
                    // play or none.
                    if (sequences.Contains(xChangePlay.Play.FullSequence))
                    {
                        throw new ArgumentException(string.Format("Duplicate FullSequence: {0}.", xChangePlay.Play.FullSequence));
                    }
                    sequences.Add(xChangePlay.Play.FullSequence);
                    plays.Add(xChangePlay);
                }
            }

            // Sorts ascending by FullSequence; duplicates were already rejected, so ties can't
            // occur and the input order no longer matters.
            return plays.OrderBy(e => e.Play.FullSequence).ToList();
        }
    }
}
