/*
 * On a checkpoint reset, sends the message m_FuncName to this GameObject, so every component on it
 * with that method runs.
 */
using UnityEngine;

namespace OBDEZA
{
    public class Reset_CallFunc : Resetable
    {
        void Start()
        {
            base.Start();
        }

        public override void Handle(int checkPointId)
        {
            base.Handle(checkPointId);

            SendMessage(m_FuncName);
        }

        public string m_FuncName;
    }
}
