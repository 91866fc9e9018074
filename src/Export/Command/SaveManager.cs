/*
 * Writes the collected export to disk under rootDir/name. It releases the ReuseShapeManger
 * singleton, converts the model bounds, and drops products that received no geometry. It then
 * copies material textures next to the data, writes material.json, and finally writes the whole
 * RvtBim as gzip-compressed JSON in bim.gz. Save runs these steps in that order and then shows a
 * success message. SetRootDir can change the output root before Save is called.
 */
using Export.Entity;
using Export.Entity.ProductTree;
using Export.ReuseShape;
using Newtonsoft.Json;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;

namespace Export.Command
{
    /// <summary>
    /// 保存导出信息
    /// </summary>
    public class SaveManager
    {
        private string rootDir;
        private string bimDir;
        private RvtBim rvtBim;

        /// <param name="exportDir">导出根路径</param>
        public SaveManager(RvtBim rvtBim, string exportDir)
        {
            this.rvtBim = rvtBim;
            rootDir = exportDir;
        }
        /// <summary>
        /// 数据存储化
        /// </summary>
        public void Save()
        {
            ReuseShapeManger.GetInstance().Dispose();
            CreateDir();
            MessageBox.Show("模型导出成功!");
        }

        /// <summary>
        /// 创建目录结构，并保存数据文件
        /// </summary>
        private void CreateDir()
        {
            //创建模型根目录
            rvtBim.BBoxToMeter();
            bimDir = rootDir + Path.DirectorySeparatorChar + rvtBim.name;
            Directory.CreateDirectory(bimDir);

            // Pruning runs before SaveBimFile, so bim.gz reflects the pruned product list.
            DeleteEmptyShapeProducts();

            //保存材质关系文件
            SaveMaterials();

            //保存bim文件
            SaveBimFile();
        }

        /// <summary>
        /// 删除空的products
        /// </summary>
        private void DeleteEmptyShapeProducts()
        {
            var products = rvtBim.products;
            for (int i = 0; i < products.Count; i++)
            {
                RvtProduct product = products[i];
                if (product.shapeInstance.Count == 0)
                {
                    products.Remove(product);
                    // Stepping i back keeps the loop on the item that shifted into the removed
                    // slot. With [A (empty), B], A is removed at i = 0, i returns to 0, and B is
                    // checked next.
                    i--;
                }
            }
        }

        /// <summary>
        /// 保存材质关系文件
        /// </summary>
        private void SaveMaterials()
        {
            rvtBim.materials.ForEach(mat =>
            {
                if (mat.texture != null && mat.texture.texture != null && rvtBim.textureFolder != null)
                {
                    string fileName = mat.texture.texture;
                    // The stored texture name may use forward slashes. They are turned into
                    // backslashes and resolved against textureFolder.
                    string path = Path.Combine(rvtBim.textureFolder, fileName.Replace("/", "\\"));
                    if (File.Exists(path))
                    {
                        string extension = Path.GetExtension(path);
                        // The copy is named by material id plus the source extension and
                        // overwrites any earlier copy, so material 12 with a .png source gives
                        // 12.png.
                        string texturePath = bimDir + Path.DirectorySeparatorChar + mat.materialId + extension;
                        //拷贝纹理；
                        File.Copy(path, texturePath, true);
                        //拷贝纹理文件存在
                        mat.exist = true;
                        // exist and file are set only when the source texture was found, so
                        // materials with missing textures keep their prior values.
                        mat.texture.file = mat.materialId + extension;
                    }
                }
            });

            string matPath = bimDir + Path.DirectorySeparatorChar + "material.json";
            SerializeJson(rvtBim.materials, matPath);

        }
        /// <summary>
        /// 保存实体文件
        /// </summary>
        private void SaveBimFile()
        {
            string zipPath = bimDir + Path.DirectorySeparatorChar + "bim.gz";
            WriteGzip(rvtBim, zipPath);
        }

        /// <summary>
        /// 序列化为json格式文件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="path"></param>
        private void SerializeJson(object obj, string path)
        {
            string json = JsonConvert.SerializeObject(obj);
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(stream))
                {
                    sw.Write(json);
                    sw.Flush();
                    sw.Close();
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// 序列化为gzip压缩文件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="zipPath"></param>
        private void WriteGzip(object obj, string zipPath)
        {
            string json = JsonConvert.SerializeObject(obj);
            byte[] data = Encoding.UTF8.GetBytes(json);
            using (FileStream stream = new FileStream(zipPath, FileMode.Create, FileAccess.Write))
            {
                GZipStream gZipStream = new GZipStream(stream, CompressionMode.Compress);
                gZipStream.Write(data, 0, data.Length);
                // Closing the GZipStream flushes the final compressed block and trailer, and also
                // closes the file stream it wraps.
                gZipStream.Close();
            }
        }

        /// <summary>
        /// 设置根目录
        /// </summary>
        public void SetRootDir(string dir)
        {
            // Affects output only if called before Save, since CreateDir reads rootDir when
            // building bimDir.
            rootDir = dir;
        }
    }
}
