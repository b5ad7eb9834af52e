/*
 * Routes string messages to registered receivers. Each PlayerID value has at most one receiver
 * slot, and a separate list holds every registered receiver for broadcasts. Registering a player
 * also adds it to the broadcast list. Unregistering removes it from that list and clears the
 * player slot holding it. Narrowcast reaches only the one receiver in a slot, while Broadcast
 * reaches everything in the list.
 */
using System;
using System.Collections.Generic;

public class MsgMgr : IMsgMgr
{
    private Dictionary<PlayerID, IMsgReceiver> _players;
    private List<IMsgReceiver> _all = new List<IMsgReceiver>();

    public MsgMgr()
    {
    }

    /// <summary>
    /// Built on first use with one key per PlayerID value, each mapped to null. This lets
    /// Narrowcast and EnablePlayerMsgs index by any enum value without a missing-key exception.
    /// </summary>
    private Dictionary<PlayerID, IMsgReceiver> players
    {
        get
        {
            if (_players == null)
            {
                _players = new Dictionary<PlayerID, IMsgReceiver>();
                foreach (PlayerID pid in Enum.GetValues(typeof(PlayerID)))
                    _players.Add(pid, null);
            }
            return _players;
        }
    }
    public void RegisterPlayer(IMsgReceiver rec, PlayerID pid)
    {
        // Overwrites any earlier receiver in this slot, but that earlier receiver stays in the
        // broadcast list.
        players[pid] = rec;
        RegisterGlobal(rec);
    }

    public void RegisterGlobal(IMsgReceiver rec)
    {
        if (!_all.Contains(rec))
            _all.Add(rec);
    }

    public void Unregister(IMsgReceiver rec)
    {
        if (_all.Contains(rec))
        {
            _all.Remove(rec);
            // NONE serves as the "not found" marker, so a receiver stored under NONE itself keeps
            // its slot.
            PlayerID pid = PlayerID.NONE;
            foreach (var pair in players)
            {
                if (pair.Value == rec)
                {
                    pid = pair.Key;
                    break;
                }
            }
            if (pid != PlayerID.NONE)
                players[pid] = null;
        }
    }

    public void EnablePlayerMsgs(PlayerID pid, bool enabled = true)
    {
        IMsgReceiver msg = players[pid];
        if (msg != null)
            msg.receiveMsgs = enabled;
    }

    public void Narrowcast(PlayerID target, string obj, string key, string[] fields = null)
    {
		IMsgReceiver msg = players[target];
		if (msg != null)
			msg.OnReceiveMsg(obj, key, fields);
    }
	public void Broadcast(string obj, string key, string[] fields = null)
	{
		foreach (IMsgReceiver msg in _all)
		{
			if (msg != null)
				msg.OnReceiveMsg(obj, key, fields);
		}
	}
}
