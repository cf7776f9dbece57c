/*
 * Holds collection data grouped by category, together with portrait sprites, and offers lookups by
 * collection name across categories. Name matching is exact for collection data but
 * case-insensitive for portraits.
 */
using System.Collections.Generic;
using PiecePuzzle.Structs;
using UnityEngine;
using RenneVio.Sdb;

namespace PiecePuzzle.Sdb
{
    /// <summary>
    /// Result of a name search: the category key, the name, and the position of that category in
    /// the dictionary's enumeration.
    /// </summary>
    public class CollectionWithCategory
    {
        public string category;
        public string collectionName;
        public int collectionIdx;
    }
    [CreateAssetMenu(fileName = "CollectionSetting", menuName = "PiecePuzzle/CollectionSetting", order = 1)]
    public class CollectionSetting : ScriptableObject
    {
        public CollectionDictionary collectionDictionary;
        public List<Sprite> portraitList;

        /// <summary>
        /// Returns the first portrait whose asset name equals the collection name, ignoring case
        /// under the current culture; a null or empty name, or no match, gives null.
        /// </summary>
        public Sprite GetPortrait(string collectionName)
        {
            if (string.IsNullOrEmpty(collectionName))
            {
                return null;
            }

            foreach (Sprite portrait in portraitList)
            {
                if (string.Equals(portrait.name, collectionName,
                    System.StringComparison.CurrentCultureIgnoreCase))
                {
                    return portrait;
                }
            }

            return null;
        }

        public CollectionWithCategory GetCollectionWithCategoryByName(string collectionName)
        {
            // Counts categories, not collections: it rises once per category searched, so a match
            // in the third category gives collectionIdx 2 whatever its place within that category.
            int idx = 0;
            foreach (KeyValuePair<string,CollectionDataList> valuePair in collectionDictionary)
            {
                foreach (CollectionData data in valuePair.Value.collectionDatas)
                {
                    if (collectionName==data.name)
                    {
                        return new CollectionWithCategory()
                        {
                            category = valuePair.Key,
                            collectionName = data.name,
                            collectionIdx = idx
                        };
                    }
                }

                idx++;
            }

            return null;
        }
        
        /// <summary>
        /// With a category given, searches only that category's list; otherwise returns the first
        /// exact match across categories in enumeration order, or null.
        /// </summary>
        public CollectionData GetCollectionData(string collectionName, string dataCategory = null)
        {
            if (!string.IsNullOrEmpty(dataCategory))
            {
                return collectionDictionary[dataCategory].collectionDatas.Find(
                    data => data.name == collectionName);
            }
            foreach (KeyValuePair<string,CollectionDataList> valuePair in collectionDictionary)
            {
                foreach (CollectionData data in valuePair.Value.collectionDatas)
                {
                    if (collectionName==data.name)
                    {
                        return data;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Null, empty or unknown categories count as 0.
        /// </summary>
        public int GetCategoryCount(string category)
        {
            if (string.IsNullOrEmpty(category)||!collectionDictionary.ContainsKey(category))
            {
                return 0;
            }

            return collectionDictionary[category].collectionDatas.Count;
        }
    }
}
