/*
 * Base wave option whose virtual hooks (merging with another option, setup before and after waves
 * load, restart and clear) do nothing here; the subclasses here override them and call the base
 * first.
 */
using System;

namespace Data
{
    [Serializable]
    public class WaveOption
    {
        public virtual void Merge(WaveOption other)
        {
        }

        public virtual void Setup(WaveLoaded[] waves)
        {

        }

        public virtual void PostSetup(WaveLoaded[] waves)
        {

        }

        public virtual void Restart(WaveLoaded[] waves)
        {

        }

        public virtual void Clear()
        {

        }
    }
}
