/*
 * Computes a percentage from stored tags: node ids in the part list feed the numerator, those in
 * the sum list the denominator, and every add recounts all tags.
 */
using System;
using System.Linq;
using Pelberia.Editor.ViewModel.Model.BoxScore;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Model
{
    public class MultipleTagDefinitionPercentageReportStat : PercentageBaseBoxScoreStat
    {
        private string[] _partNodeIds;
        private string[] _sumNodeIds;
        private string[] _allNodeIds;

        public MultipleTagDefinitionPercentageReportStat(string statName, string[] partNodeIds, string[] sumNodeIds)
            : base(statName)
        {
            _partNodeIds = partNodeIds;
            _sumNodeIds = sumNodeIds;
            // The combined list only decides which tags are accepted.
            _allNodeIds = _partNodeIds.Concat(_sumNodeIds).ToArray();
        }

        public override bool IncludesTag(EventTag tag)
        {
            if (_allNodeIds.Contains(tag.NodeId))
                return true;
            return false;
        }

        public override void AddTag(EventTag matchingTag)
        {
            Tags.Add(matchingTag);
            RefreshCount();
        }

        private void RefreshCount()
        {
            int partCount = Tags.Count(t => _partNodeIds.Contains(t.NodeId));
            Denominator = Tags.Count(t => _sumNodeIds.Contains(t.NodeId));
            // With no sum tags the count is 0 instead of dividing by zero. Example: 2 part and 5
            // sum tags give 2 / 5 * 100 = 40.
            if (Denominator == 0)
            {
                Count = 0;
            }
            else
            {
                Count = partCount / (decimal)Denominator * 100;
            }
        }
    }
}
