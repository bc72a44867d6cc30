/*
 * Keeps a Unity asset that holds named tag categories and makes sure two built-in categories exist
 * in it. Each category is either a socket list or a hover list of tag names. UpdateDefault looks
 * for the default socket and hover categories by name and appends whatever GetDefault yields.
 * GetDefault builds a fresh, non-editable category from an enum's names for each built-in name
 * that is not already present. SensitiveType compares tags by name, and its IsEqual/ToDefault
 * pairs build or test a prefix-backslash-tag form of the name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Core
{
    [Serializable]
    public class DHTagsDefinitions : ScriptableObject
    {
        /// <summary>
        /// Both names are what the built-in categories are looked up by, and they also serve as the
        /// prefix in SensitiveType's prefixed tag names.
        /// </summary>
        private const string defaultSocketName = "Default";
        private const string defaultHoverName = "DefaultHover";
        [SerializeField]
        public List<TagCategory> categories = new List<TagCategory>();

        [Serializable]
        public class TagCategory
        {
            public enum Type
            {
                Socket,
                Hover
            }

            public string name;
            public List<SensitiveType> socketTypes;
            public Type type;
            /// <summary>
            /// GetDefault sets this to false for the built-in categories, while new categories
            /// start as true.
            /// </summary>
            public bool editable = true;
        }

        [Serializable]
        public class SensitiveType
        {
            public string name;

            public bool IsEqual(DefaultSocketTags def)
            {
                // For example, CharHat gives "Default\CharHat". The comparison is ordinal and
                // case-sensitive, so a bare "CharHat" does not match.
                var s = defaultSocketName + '\\' + def.ToString();
                return s == name;
            }

            public bool IsEqual(DefaultHoverTags def)
            {
                var s = defaultHoverName + '\\' + def.ToString();
                return s == name;
            }

            public void ToDefault(DefaultSocketTags def)
            {
                name = defaultSocketName + '\\' + def.ToString();
            }

            public void ToDefault(DefaultHoverTags def)
            {
                name = defaultHoverName + '\\' + def.ToString();
            }

            public override bool Equals(object obj)
            {
                var s = obj as SensitiveType;
                if (s == null)
                    return false;

                // base.Equals is reference equality, so the same instance or an equal name counts
                // as equal. Any argument that is not a SensitiveType gives false.
                return base.Equals(obj) || name == s.name;
            }

            public override int GetHashCode()
            {
                // Hashes on the name alone, so instances that are equal by name share a hash code.
                // A null name hashes to 0.
                return name != null ? name.GetHashCode() : 0;
            }

            public override string ToString()
            {
                return name;
            }

            public static bool operator ==(SensitiveType a, SensitiveType b)
            {
                if (ReferenceEquals(a, b))
                    return true;

                // The casts to object keep these null checks from calling this operator again.
                if ((object)a == null || (object)b == null)
                    return false;

                return a.name == b.name;
            }

            public static bool operator !=(SensitiveType a, SensitiveType b)
            {
                return !(a == b);
            }

            /// <summary>
            /// Lets a tag be passed where a string is expected and yields the name exactly as
            /// stored.
            /// </summary>
            public static implicit operator string(SensitiveType sensitiveType)
            {
                return sensitiveType.name;
            }
        }

        public enum DefaultSocketTags
        {
            CharSitArea = 0,
            CharStandArea = 1,
            CharSleepAreaLeft = 2,
            CharSleepAreaRight = 3,

            CharLeftHand = 4,
            CharRightHand = 5,
            CharShoes = 6,
            CharHat = 7,
            CharOutfit = 8,

            CharNeck = 9,
            CharMask = 10,
            CharGlasses = 11,
            CharWig = 12,
            CharAccessory = 13,

            CharGloveRight = 14,
            CharGloveLeft = 15
        }

        public enum DefaultHoverTags
        {
            Character = 0,
            CharMouth = 1,
        }

        /// <summary>
        /// This is a lazy iterator, so categories is scanned only when the result is enumerated,
        /// not when GetDefault is called.
        /// </summary>
        public IEnumerable<TagCategory> GetDefault()
        {
            var found = false;
            for (var i = 0; i < categories.Count; i++)
                if (categories[i].name == defaultSocketName)
                    found = true;
            TagCategory def = null;
            string[] defaultTags;
            if (!found)
            {
                def = new TagCategory
                {
                    name = defaultSocketName,
                    socketTypes = new List<SensitiveType>(),
                    type = TagCategory.Type.Socket
                };
                def.editable = false;
                defaultTags = Enum.GetNames(typeof(DefaultSocketTags));
                foreach (var dt in defaultTags)
                {
                    // These tags get bare enum names in declaration order, such as "CharSitArea",
                    // and not the prefixed form that ToDefault writes.
                    def.socketTypes.Add(new SensitiveType {name = dt});
                }
                yield return def;
            }
            found = false;
            for (var i = 0; i < categories.Count; i++)
                if (categories[i].name == defaultHoverName)
                    found = true;
            if (!found)
            {
                def = new TagCategory
                {
                    name = defaultHoverName,
                    socketTypes = new List<SensitiveType>(),
                    type = TagCategory.Type.Hover
                };
                def.editable = false;
                defaultTags = Enum.GetNames(typeof(DefaultHoverTags));
                foreach (var dt in defaultTags)
                {
                    def.socketTypes.Add(new SensitiveType {name = dt});
                }
                yield return def;
            }
        }

        public void UpdateDefault()
        {
            if (categories == null)
                categories = new List<TagCategory>();
            var found = false;
            for (var i = 0; i < categories.Count; i++)
                if (categories[i].name == defaultSocketName)
                {
                    found = true;
                    break;
                }
            // Suppose the socket category exists and the hover category is missing. The condition
            // is true, but GetDefault yields only the hover category, so exactly one category is
            // appended and the socket category is not duplicated.
            if (!found || !categories.Exists(c => c.name == defaultHoverName))
                categories.AddRange(GetDefault());
        }
    }
}
