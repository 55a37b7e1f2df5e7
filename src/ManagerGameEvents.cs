/*
 * Keeps a log of play events, each tagged with game time and the replay recorder position, but
 * only while EZReplayManager is recording. GetMostInterestingTime scans the log backward to find
 * where a run of play actions begins, giving a replay position to jump to. Reset clears the log.
 */
using UnityEngine;
using System.Collections.Generic;
public class ManagerGameEvents
{
    public enum Events
    {
        PLAYER_PASS,
        PLAYER_ATTACK,
        PLAYER_BLOCK,
        NET,
        POINT_TEAM_A,
        POINT_TEAM_B
    }

    public class GameEvent
    {
        public Events m_Event;

        public float m_fEventTime;

        public int m_iRecorderPosition;
    }

    public List<GameEvent> m_Events = new List<GameEvent>();

    public void Reset()
    {
        m_Events.Clear();
    }

    /// <summary>
    /// Events passed outside record mode are dropped, so every stored recorder position comes from
    /// an active recording.
    /// </summary>
    public void Save(Events _type, float _time)
    {
        if (EZReplayManager.getCurrentMode() == EZReplayManager.Mode.RECORD) 
        {
            GameEvent evt = new GameEvent();

            evt.m_Event = _type;
            evt.m_fEventTime = _time;
            evt.m_iRecorderPosition = EZReplayManager.getCurrentPosition();
            
            m_Events.Add(evt);
        }
    }

    /// <summary>
    /// Walks from newest to oldest: a point or net event sets the count to 0, and any other event
    /// adds one. The first event that brings the count to three is returned. Because the count
    /// starts at -1, a trailing run needs four actions: for [PASS, ATTACK, BLOCK, PASS] the scan
    /// counts 0,1,2,3 and returns index 0. On false, setTime is 0 and iValue is untouched.
    /// </summary>
    public bool GetMostInterestingTime(ref int iValue, ref float setTime)
    {
        int rallies = -1;

        setTime = 0.0f;

        for (int i = m_Events.Count - 1; i >= 0; i--)
        {
            if( m_Events[i].m_Event == Events.POINT_TEAM_A ||
                m_Events[i].m_Event == Events.POINT_TEAM_B)
            {
                rallies = 0;
            }
            else if (m_Events[i].m_Event == Events.NET)
            {
                rallies = 0;
            }
            else
            {
                rallies ++;
                
                if(rallies >= 3)
                {
                    iValue = m_Events[i].m_iRecorderPosition;
                    setTime = m_Events[i].m_fEventTime;

                    return true; 
                }
            }
        }

        return false;
    }

}
