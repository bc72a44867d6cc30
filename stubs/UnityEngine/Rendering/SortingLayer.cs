// Stand-in for UnityEngine's SortingLayer and UnityEngine.Rendering.SortingGroup (not Unity): sorting layers from StandIn.Settings.SortingLayerNames.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct SortingLayer
    {
        private int m_Id;

        // "Default" has id 0; every other layer a stable id made from its name.
        public int id { get { return m_Id; } }
        public string name { get { return IDToName(m_Id); } }
        public int value { get { return GetLayerValueFromID(m_Id); } }

        public static SortingLayer[] layers
        {
            get
            {
                List<string> names = Names();
                SortingLayer[] result = new SortingLayer[names.Count];
                for (int i = 0; i < names.Count; i++)
                    result[i].m_Id = IdOf(names[i]);
                return result;
            }
        }

        // Unknown names give 0 (Default), as Unity does.
        public static int NameToID(string name)
        {
            if (name == null)
                return 0;
            List<string> names = Names();
            for (int i = 0; i < names.Count; i++)
                if (names[i] == name)
                    return IdOf(name);
            return 0;
        }

        // Unknown ids give "" except 0, which is always "Default".
        public static string IDToName(int id)
        {
            if (id == 0)
                return "Default";
            List<string> names = Names();
            for (int i = 0; i < names.Count; i++)
                if (IdOf(names[i]) == id)
                    return names[i];
            return "";
        }

        public static bool IsValid(int id)
        {
            return id == 0 || IDToName(id) != "";
        }

        // The layer's place in the sorting order (0 for the first layer).
        public static int GetLayerValueFromID(int id)
        {
            List<string> names = Names();
            for (int i = 0; i < names.Count; i++)
                if (IdOf(names[i]) == id)
                    return i;
            return 0;
        }

        public static int GetLayerValueFromName(string name)
        {
            return GetLayerValueFromID(NameToID(name));
        }

        private static List<string> Names()
        {
            List<string> names = StandIn.Settings.SortingLayerNames;
            if (names == null || names.Count == 0)
                return new List<string> { "Default" };
            if (!names.Contains("Default"))
            {
                List<string> withDefault = new List<string>(names);
                withDefault.Insert(0, "Default");
                return withDefault;
            }
            return names;
        }

        // FNV-1a over the name, kept positive and never 0.
        private static int IdOf(string name)
        {
            if (name == "Default")
                return 0;
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name)
                {
                    h ^= c;
                    h *= 16777619;
                }
                int id = (int)(h & 0x7fffffff);
                return id == 0 ? 1 : id;
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    // Sorts its children's renderers as one unit; here it keeps the layer and order.
    public class SortingGroup : Behaviour
    {
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_SortingOrder;

        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = SortingLayer.IsValid(value) ? value : 0; } }
        public string sortingLayerName
        {
            get { return SortingLayer.IDToName(m_SortingLayerID); }
            set { m_SortingLayerID = SortingLayer.NameToID(value); }
        }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }
}
