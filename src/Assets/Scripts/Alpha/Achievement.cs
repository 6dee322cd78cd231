/*
 * Keeps an achievement's count in the real player's data root under the key "Achievement." plus
 * its name, and mirrors it into the base class's Progress as a fraction of Count. The base id
 * comes from uxAssembly for the enum value, and Caption and Description start as keys built from
 * that value. Setting Value never lowers the stored count, and Reset is the only way shown to
 * bring it back to zero. IsGained compares the stored count with Count.
 */
using System.Xml.Serialization;
using ralnoBex.GameCenter;
using UnityEngine;

namespace Alpha
{
    public class Achievement : uxAchievement
    {
        private string _caption;
        private string _description;
        private int _count;
        private string _name;
        private bool _oneSession;
        private int[] _answerIds;
        private int _score;

        public Achievement(Achievements name, int count, int score, bool oneSession = false, params int[] answers)
            : base(uxAssembly.Instance.GetAchievementId(name))
        {
            _caption = string.Format("Ach.{0}.Title", name);
            _description = string.Format("Ach.{0}.Description", name);
            _count = count;
            _name = name.ToString();
            _oneSession = oneSession;
            _answerIds = answers;
            _score = score;
            // Progress starts from whatever count is already stored, e.g. 3 stored against a count
            // of 10 gives 0.3. A count of 0 makes this float division give infinity, or NaN when
            // nothing is stored.
            Initialize((float)Value / _count);
        }        

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public int Count
        {
            get { return _count; }
            set { _count = value; }
        }

        public int Value
        {
            get { return Player.RealPlayer.DataRoot.GetInt32("Achievement." + _name, 0); }
            set
            {
                // A value lower than or equal to the stored count is not written, so the stored
                // count only grows here.
                if (value > Value)
                {
                    Player.RealPlayer.DataRoot.SetInt32("Achievement." + _name, value, true);
                }
                // One-session achievements report progress only once the target is reached. Others
                // report on every assignment, using the assigned value rather than the stored
                // maximum, e.g. 4 of 10 gives 0.4.
                if (!_oneSession || value >= _count)
                    Progress = ((float)value / _count);
            }
        }

        public void Reset()
        {            
            // Writes zero directly, because the Value setter refuses to lower the count. Progress
            // is left as it was.
            Player.RealPlayer.DataRoot.SetInt32("Achievement." + _name, 0, true);
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool OneSession
        {
            get { return _oneSession; }
            set { _oneSession = value; }
        }

        public int[] AnswerIds
        {
            get { return _answerIds; }
        }

        public int Score
        {
            get { return _score; }
        }

        public bool IsGained
        {
            get { return Value >= Count; }
        }
    }
}
