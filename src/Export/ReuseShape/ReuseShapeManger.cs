/*
 * Deduplicates exported meshes through one lazily created shared instance. GetMeshId keys each
 * shape by its category id and faces, returning the stored mesh id for an equal key and otherwise
 * recording the caller's new id. Dispose empties the map, but the instance stays.
 */
using Export.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Export.ReuseShape
{
    /// <summary>
    /// 形体复用：同一类别下相同的形体只存一次
    /// </summary>
    public class ReuseShapeManger
    {
        private static ReuseShapeManger instance;
        private Dictionary<string, int> meshIds = new Dictionary<string, int>();

        public static ReuseShapeManger GetInstance()
        {
            if (instance == null)
            {
                instance = new ReuseShapeManger();
            }
            return instance;
        }

        /// <summary>
        /// 取形体的 meshId：已存过相同的形体时返回它的 meshId 和 true，否则记下 newMeshId 并返回 false
        /// </summary>
        public Tuple<int, bool> GetMeshId(RvtShape shape, int catId, int newMeshId)
        {
            // Faces are compared by their JSON text, and the category id is part of the key, so
            // equal faces in categories 3 and 5 get separate keys.
            string key = catId + ":" + JsonConvert.SerializeObject(shape.faces);
            int meshId;
            if (meshIds.TryGetValue(key, out meshId))
            {
                return Tuple.Create(meshId, true);
            }
            meshIds.Add(key, newMeshId);
            return Tuple.Create(newMeshId, false);
        }

        /// <summary>
        /// 导出结束，清空已存的形体
        /// </summary>
        public void Dispose()
        {
            meshIds.Clear();
        }
    }
}
