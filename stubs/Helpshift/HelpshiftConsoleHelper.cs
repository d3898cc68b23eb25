// Stand-in for the Helpshift support SDK's console helper: records what was asked for; shows no support UI.
using UnityEngine;

namespace Helpshift
{
    public class HelpshiftConsoleHelper
    {
        static HelpshiftConsoleHelper instance;
        public static HelpshiftConsoleHelper Instance => instance ?? (instance = new HelpshiftConsoleHelper());

        public string LastCall { get; private set; }
        public int CallCount { get; private set; }

        void Record(string call) { LastCall = call; CallCount++; Debug.Log("Helpshift: " + call); }

        public void ShowConversation() => Record("ShowConversation");
        public void ShowFAQS() => Record("ShowFAQS");
    }
}
