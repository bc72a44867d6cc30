// Stand-in for UnityEngine's LayerMask (not Unity): names read from StandIn.Settings.LayerNames.
namespace UnityEngine
{
    public struct LayerMask
    {
        int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.m_Mask = intVal;
            return m;
        }

        public static int NameToLayer(string layerName)
        {
            string[] names = StandIn.Settings.LayerNames;
            for (int i = 0; i < names.Length; i++)
                if (names[i] == layerName)
                    return i;
            return -1;
        }

        public static string LayerToName(int layer)
        {
            string[] names = StandIn.Settings.LayerNames;
            return layer >= 0 && layer < names.Length ? names[layer] ?? "" : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            // A null array gives a mask of 0 here; Unity throws ArgumentNullException.
            if (layerNames != null)
                foreach (string n in layerNames)
                {
                    int l = NameToLayer(n);
                    if (l >= 0)
                        mask |= 1 << l;
                }
            return mask;
        }
    }
}
