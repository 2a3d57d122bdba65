/*
 * Holds a mutable row range given by start and end index, together with its group level; the
 * constructor only copies values and checks nothing.
 */
namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrameBex
{
    public class GroupInfo
    {
        public GroupInfo(int startIndex, int endIndex, int groupLevel)
        {
            StartIndex = startIndex;
            EndIndex = endIndex;
            GroupLevel = groupLevel;
        }

        public int StartIndex { get; set; }

        public int EndIndex { get; set; }

        public int GroupLevel { get; set; }
    }
}
