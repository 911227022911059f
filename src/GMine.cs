/*
 * Models a gold deposit that holds a gold count and two miner slots. The deposit's height shrinks
 * as gold is taken, and the deposit hides itself once empty. Miners reserve a slot, walk to the
 * standing point on that slot's side, and free the slot when they leave.
 */
using UnityEngine;
using WB01.GD;
using DragonBones;

public class GMine : GActor
{
    public GameObject mh;
    int _prevMC;
    public int mineCount = 5000;
    public GUnit[] slot = new GUnit[2];

    public override void Update()
    {
        if (_prevMC != mineCount)
        {
            _prevMC = mineCount;
            // Height goes from 1.0 when full down to 0.5 when empty; at 2500 gold it is 0.5 + 0.5
            // × 0.5 = 0.75. It is recomputed only when the count changes.
            float val = 0.5f + ((float)mineCount / 5000) * 0.5f;
            mh.transform.localScale = new Vector3(1, val, 1);
        }

        // An empty or overdrawn deposit is deactivated in the same update that records the new
        // count.
        if (_prevMC <= 0)
        {
            gameObject.SetActive(false);
        }
    }
    public bool HasSlotFree()
    {
        if (mineCount <= 0)
        {
            return false;
        }
        // An empty deposit reports no free slot, so miners searching for gold skip it.
        return slot[0] == null || slot[1] == null;
    }
    public bool IsInThisMine(GUnit miner)
    {
        return slot[0] == miner || slot[1] == miner;
    }
    public void SetMinerInSlot(GUnit miner)
    {
        // A miner already holding a slot is not added twice; if both slots are taken the call does
        // nothing.
        if (IsInThisMine(miner))
        {
            return;
        }
        if (slot[0] == null)
        {
            slot[0] = miner;
        }
        else if (slot[1] == null)
        {
            slot[1] = miner;
        }
    }
    public void RemoveMiner(GUnit miner)
    {
        if (slot[0] == miner)
        {
            slot[0] = null;
        }
        if (slot[1] == miner)
        {
            slot[1] = null;
        }
    }
    public Vector3 GetMinerPos(GUnit miner)
    {
        // Slot 0 stands to the left and slot 1 to the right, each 1.5 × the deposit's x scale from
        // its centre and 0.02 lower. A miner in neither slot gets the zero vector.
        Vector3 minerOffset = Vector3.left * transform.localScale.x * 1.5f;
        Vector3 dest = Vector3.zero;
        if (slot[0] == miner)
        {
            dest = transform.localPosition + minerOffset + Vector3.down * 0.02f;
        }
        else if (slot[1] == miner)
        {
            dest = transform.localPosition - minerOffset + Vector3.down * 0.02f;
        }
        // z is set equal to y, matching the other position helpers, which give z the y value.
        dest.z = dest.y;
        return dest;
    }
}
