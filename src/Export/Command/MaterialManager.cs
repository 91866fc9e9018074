/*
 * Turns Revit materials met during export into RvtMaterial records, caching each by integer
 * element id and appending each new one to context.rvtBim.materials. GetRvtMaterial is the entry
 * point: a known id returns the cached record, while a new Material gets its base colour from the
 * Material itself. Its appearance rendering asset is then walked: bitmap textures are collected
 * into tempTextures, the schema-specific colour and the tint are read, and LastValidate swaps a
 * bump texture for another collected one. The constructor must run first because it seeds the two
 * fallback materials that GetRvtMaterial indexes directly. GetRealUV later divides mesh UVs by the
 * chosen texture's real-world scale.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Export.Biz;
using Export.Command.Assets;
using Export.Entity;
using Microsoft.Win32;

namespace Export.Command
{
    public class MaterialManager
    {
        /// <summary>
        /// Shared export context; it supplies the Revit application, the document being exported,
        /// and rvtBim, whose material list and texture folder this class fills.
        /// </summary>
        private MyExportContext context;
        
        private Document document;
        
        /// <summary>
        /// Appearance assets from the application's library; SetTexture matches rendering assets
        /// that have no properties against these by name and library name.
        /// </summary>
        private AssetSet autodeskMaterials;
        
        /// <summary>
        /// Cache keyed by ElementId.IntegerValue. It holds the invalid-id grey fallback and the
        /// -100 plant fallback from construction, plus every material built so far, so each Revit
        /// material is converted and added to rvtBim only once.
        /// </summary>
        private Dictionary<int, RvtMaterial> materialMap = new Dictionary<int, RvtMaterial>();
        
        /// <summary>
        /// Every bitmap texture found while walking one material's asset tree, in discovery order;
        /// LastValidate uses it to pick a replacement for a bump texture, and GetRvtMaterial clears
        /// it after building a material.
        /// </summary>
        private List<RvtTexture> tempTextures = new List<RvtTexture>();
        
        /// <summary>
        /// Candidate property names tried in order by GetRealWorldOffsetX, where the first that
        /// resolves to an AssetPropertyDistance wins; the three arrays below work the same way for
        /// the other offset and the two scales.
        /// </summary>
        private readonly string[] realWorldOffsetXPropertyNames = new string[] { "texture_RealWorldOffsetX", "unifiedbitmap_RealWorldOffsetX" };
        
        private readonly string[] realWorldOffsetYPropertyNames = new string[] { "texture_RealWorldOffsetY", "unifiedbitmap_RealWorldOffsetY" };
        
        private readonly string[] realWorldScaleXPropertyNames = new string[] { "texture_RealWorldScaleX", "unifiedbitmap_RealWorldScaleX" };
        
        private readonly string[] realWorldScaleYPropertyNames = new string[] { "texture_RealWorldScaleY", "unifiedbitmap_RealWorldScaleY" };
        
        /// <summary>
        /// Order matters: InitDefaultMaterials must run before any GetRvtMaterial call, because the
        /// fallback lookups index materialMap directly and would throw KeyNotFoundException without
        /// the seeded entries.
        /// </summary>
        public MaterialManager(MyExportContext context)
        {
            this.context = context;
            this.document = context.document;
            this.SetTextureLibPath();
            this.LoadAutodeskMaterials();
            this.InitDefaultMaterials();
        }
        
        // 加载内建的材质
        private void LoadAutodeskMaterials()
        {
            // The appearance assets returned here are used only by the name and library lookup in
            // SetTexture.
            Autodesk.Revit.ApplicationServices.Application app = context.app;
            this.autodeskMaterials = app.get_Assets(AssetType.Appearance);
        }
        
        /// <summary>
        /// Seeds two fallback materials into both the cache and rvtBim.materials: an opaque grey
        /// (0.46875 per channel) under the invalid element id, and a green one from the hex colour
        /// under -100 for plants. Calling this twice would throw, since Dictionary.Add rejects
        /// duplicate keys.
        /// </summary>
        private void InitDefaultMaterials()
        {
            RvtMaterial rvtMaterial = new RvtMaterial();
            rvtMaterial.materialId = ElementId.InvalidElementId.IntegerValue;
            rvtMaterial.color = new RvtColor(0.46875, 0.46875, 0.46875, 1.0);
            this.materialMap.Add(ElementId.InvalidElementId.IntegerValue, rvtMaterial);
            this.context.rvtBim.materials.Add(rvtMaterial);
            RvtMaterial plantMaterial = new RvtMaterial();
            plantMaterial.materialId = -100;
            plantMaterial.color = CommonTools.GetRvtColor("#00A400");
            this.materialMap.Add(-100, plantMaterial);
            this.context.rvtBim.materials.Add(plantMaterial);
        }
        //定义每个产品类型的缺省的材质。
        private int GetDefaultMaterialIdByProductType(string type)
        {
            
            // Maps a category name to one of the two seeded fallback ids; only the plant category
            // name gets -100, and any other name gets the invalid id.
            switch (type)
            {
                case "植物": return -100;
                default: return ElementId.InvalidElementId.IntegerValue;
            }
        }
        // 根据元素 id 生成与之相应的材质
        public RvtMaterial GetRvtMaterial(Element currentElement, ElementId materialId)
        {
            
            RvtMaterial rvtMaterial;
            // A node without a material id gets a fallback chosen by the element's category name,
            // and both fallback ids are seeded in the constructor, so the indexer below cannot
            // miss. Example: an element in the plant category returns the green -100 material,
            // while a wall returns the grey one.
            if (materialId == ElementId.InvalidElementId)
            {
                // Stays empty when the element or its category is null, which leads to the grey
                // default.
                var type = "";
                if (currentElement != null)
                {
                    if (currentElement.Category != null)
                    {
                        type = currentElement.Category.Name;   
                    }
                }
                // 根据元素的类别，判断是否为该类别的取不到材质的缺省材质。
                int id=  GetDefaultMaterialIdByProductType(type);
                return this.materialMap[id];
                
            }
            // On a cache hit the converted material is returned as it is, so all faces that share
            // a material also share one RvtMaterial object and one entry in rvtBim.materials.
            this.materialMap.TryGetValue(materialId.IntegerValue, out rvtMaterial);
            if (rvtMaterial != null)
            {
                return rvtMaterial;
            }
            
            // 部分元素的 material 是在 FaceNode 中暴露的无效的 ElementId，并且它的 nonGraphicsStyle 属性为 False
            // 这类元素无法获取对应的材料信息，它们的材料信息位于其所创建的样板族中。
            Material material = this.document.GetElement(materialId) as Material;
            
            // Build order: the base colour comes from the Material first, then SetTexture may
            // overwrite it with the schema colour and set texture and tint. Only then is the
            // record cached and published, and LastValidate adjusts the texture on the same object
            // already in the list.
            if (material != null)
            {
                rvtMaterial = new RvtMaterial();
                rvtMaterial.materialId = materialId.IntegerValue;
                
                this.SetColor(material, ref rvtMaterial);
                
                this.SetTexture(material, ref rvtMaterial);
                
                this.materialMap.Add(materialId.IntegerValue, rvtMaterial);
                this.context.rvtBim.materials.Add(rvtMaterial);
                
                this.LastValidate(rvtMaterial);
            }
            else
            {
                // Ids that do not resolve to a Material fall back to the grey default; this miss
                // is not cached, so the same id is looked up in the document again next time.
                rvtMaterial = this.materialMap[ElementId.InvalidElementId.IntegerValue];
            }
            // Empties the textures collected for this material so the next conversion starts from
            // nothing; LastValidate has already used them.
            this.tempTextures.Clear();
            return rvtMaterial;
        }
        
        // 设置纹理及相关的属性
        private void SetTexture(Material material, ref RvtMaterial rvtMaterial)
        {
            // Without an appearance asset element there is nothing to read, so the material keeps
            // the colour from SetColor and has no texture; the two ids are written to debug
            // output.
            ElementId appearanceAssetId = material.AppearanceAssetId;
            AppearanceAssetElement appearanceAssetElement = null;
            if (appearanceAssetId != ElementId.InvalidElementId)
            {
                appearanceAssetElement = (this.document.GetElement(appearanceAssetId) as AppearanceAssetElement);
            }
            if (appearanceAssetElement == null)
            {
                Debug.WriteLine("AppearanceAssetElement==null,materialId:" + material.Id.IntegerValue + " appearanceId:" + appearanceAssetId.IntegerValue);
                return;
            }
            // A rendering asset with no properties (Size 0) is resolved by matching name and
            // library name against the application's library assets and reading the first match;
            // if none matches, nothing more is read and only the Material colour remains.
            Asset renderingAsset = appearanceAssetElement.GetRenderingAsset();
            /*
             * 过滤出来贴图的元素。
             * 
             * */
            if (renderingAsset != null)
            {
                //   如果是自定义的,使用默认的
                if (renderingAsset.Size == 0)
                {
                    // 自定义的
                    foreach (Asset current in this.autodeskMaterials)
                    {
                        if (renderingAsset.Name == current.Name && renderingAsset.LibraryName == current.LibraryName)
                        {
                            this.ReadTextureAsset(current,ref rvtMaterial);
                            break;
                        }
                    }
                    // Returning here keeps the empty asset itself from being read after the
                    // library copy has been.
                    return;
                }
                this.ReadTextureAsset(renderingAsset,ref rvtMaterial);
            }
        }
        
        /// <summary>
        /// Textures are collected first so that rvtMaterial.texture is known, then the schema
        /// colour is applied; the tint is read only for textured materials, so a tint on an
        /// untextured material is ignored.
        /// </summary>
        private void ReadTextureAsset(Asset asset,ref RvtMaterial  rvtMaterial)
        {
            this.FindTextureAsset(asset,ref rvtMaterial);
            
            this.ReadSchemaColor(asset, ref rvtMaterial);
            
            if (rvtMaterial.texture != null)
            {
                this.ReadTintColor(asset, ref rvtMaterial);
            }
        }
        
        // 设置Material属性里面的Color
        private void SetColor(Material material, ref RvtMaterial rvtMaterial)
        {
            // Converts Revit's 0–255 channels and 0–100 transparency into 0–1 RGBA. Example:
            // Color(255,128,0) with Transparency 25 gives (1.0, 0.502, 0.0, 0.75). A null Color
            // gets a fixed opaque beige instead.
            Color color = material.Color;
            //尝试读出来value color对象。
            if (color != null)
            {
                double t = material.Transparency / 100.0;
                rvtMaterial.color = new RvtColor(color.Red / 255.0, color.Green / 255.0, color.Blue / 255.0, 1 - t);
            }
            else
            {
                rvtMaterial.color = new RvtColor(0.98, 0.92, 0.74, 1.0);
            }
        }
        
        /// <summary>
        /// Reads the bitmap path and the real-world offsets and scales from a texture asset,
        /// converting each distance from its own display unit to decimal feet. The path keeps only
        /// the part before the first '|', so 'a.png|b.png' yields 'a.png'.
        /// </summary>
        private RvtTexture GetTextureAsset(Asset textureAsset)
        {
            RvtTexture rvtTexture = new RvtTexture();
            
            AssetPropertyString assetPropertyString = textureAsset["unifiedbitmap_Bitmap"] as AssetPropertyString;
            rvtTexture.texture = assetPropertyString.Value.Split(new char[]{'|'})[0];
            AssetPropertyDistance realWorldOffsetX = this.GetRealWorldOffsetX(textureAsset);
            rvtTexture.offsetX = UnitUtils.Convert(realWorldOffsetX.Value, realWorldOffsetX.DisplayUnitType, DisplayUnitType.DUT_DECIMAL_FEET);
            AssetPropertyDistance realWorldOffsetY = this.GetRealWorldOffsetY(textureAsset);
            rvtTexture.offsetY = UnitUtils.Convert(realWorldOffsetY.Value, realWorldOffsetY.DisplayUnitType, DisplayUnitType.DUT_DECIMAL_FEET);
            AssetPropertyDistance realWorldScaleX = this.GetRealWorldScaleX(textureAsset);
            rvtTexture.realWorldScaleX = UnitUtils.Convert(realWorldScaleX.Value, realWorldScaleX.DisplayUnitType, DisplayUnitType.DUT_DECIMAL_FEET);
            AssetPropertyDistance realWorldScaleY = this.GetRealWorldScaleY(textureAsset);
            rvtTexture.realWorldScaleY = UnitUtils.Convert(realWorldScaleY.Value, realWorldScaleY.DisplayUnitType, DisplayUnitType.DUT_DECIMAL_FEET);

            return rvtTexture;
        }
        
        /// <summary>
        /// Reads the LibraryPaths value of the texture library key under the 32-bit registry view
        /// of HKEY_LOCAL_MACHINE into rvtBim.textureFolder; the null-conditional operators leave
        /// the folder null when the key or the value is absent.
        /// </summary>
        private void SetTextureLibPath()
        {
            RegistryKey registryKey = Registry.LocalMachine;
            RegistryKey textureLibraryKey = registryKey.OpenSubKey("SOFTWARE\\WOW6432Node\\Autodesk\\ADSKTextureLibrary\\1");
            this.context.rvtBim.textureFolder = textureLibraryKey?.GetValue("LibraryPaths")?.ToString();
            registryKey.Close();
            textureLibraryKey?.Close();
        }
        
        /// <summary>
        /// Depth-first walk of an asset property tree. A sub-asset that is not a texture has each
        /// of its properties visited, while a texture asset is converted and appended to
        /// tempTextures. Other properties are followed through their connected properties, except
        /// bump, pattern, shader and cutout-opacity maps, whose connected properties are not
        /// visited.
        /// </summary>
        private void FindTextureAsset(AssetProperty ap,ref RvtMaterial rvtMaterial)
        {
            if (ap.Type == AssetPropertyType.Asset)
            {
                //通过bitmap判断是不是贴图。
                if (!this.IsTextureAsset(ap as Asset))
                {
                    for (int i = 0; i < (ap as Asset).Size; i++)
                    {
                        this.FindTextureAsset((ap as Asset)[i],ref rvtMaterial);
                    }
                    return;
                }
                     Asset asset = ap as Asset;
                //通过获取贴图得返回
                RvtTexture rvtTexture = this.GetTextureAsset(asset);
                // Only the first texture in walk order becomes the material texture; later ones
                // are kept in tempTextures for LastValidate.
                if(rvtMaterial.texture==null)
                {
                    rvtMaterial.texture = rvtTexture; 
                }
                this.tempTextures.Add(rvtTexture);
                return;
            }
            if (ap.Name.EndsWith("bump_map") || ap.Name.EndsWith("pattern_map") || ap.Name.EndsWith("_shader") || ap.Name.EndsWith("_cutout_opacity"))
            {
                return;
            }
            for (int j = 0; j < ap.NumberOfConnectedProperties; j++)
            {
                this.FindTextureAsset(ap.GetConnectedProperty(j),ref rvtMaterial);
            }
        }
        
        /// <summary>
        /// 主要通过这里来确定是不是贴图。
        /// </summary>
        /// <param name="asset"></param>
        /// <returns></returns>
        private bool IsTextureAsset(Asset asset)
        {
            // When rvtBim.demand starts with the prefix tested here, every sub-asset reached is
            // treated as a texture whatever its properties. Otherwise an asset counts as a texture
            // only if it has a unifiedbitmap_Bitmap property with a non-empty value.
            if(context.rvtBim.demand.StartsWith("6380"))
            {
                return true;
            }
            AssetProperty assetProprty = this.GetAssetProprty(asset, "unifiedbitmap_Bitmap");
            if (assetProprty != null)
            {
                AssetPropertyString assetPropertyString = assetProprty as AssetPropertyString;
                if (!assetPropertyString.Value.Equals(string.Empty))
                {
                    return true;
                }
            }
            return false;
        }
        
        //根据名称取属性
        private AssetProperty GetAssetProprty(Asset asset, string propertyName)
        {
            // Linear scan by name that returns the first match, or null when the property is
            // absent.
            for (int i = 0; i < asset.Size; i++)
            {
                if (asset[i].Name == propertyName)
                {
                    return asset[i];
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns the first candidate that resolves to a distance property; it throws when neither
        /// the texture_ nor the unifiedbitmap_ variant exists, and the exception leaves
        /// GetRvtMaterial before the material is cached.
        /// </summary>
        private AssetPropertyDistance GetRealWorldOffsetX(Asset textureAsset)
        {
            for (int i = 0; i < this.realWorldOffsetXPropertyNames.Length; i++)
            {
                string propertyName = this.realWorldOffsetXPropertyNames[i];
                AssetPropertyDistance assetPropertyDistance = textureAsset[propertyName] as AssetPropertyDistance;
                if (assetPropertyDistance != null)
                {
                    return assetPropertyDistance;
                }
            }
            throw new Exception("GetRealWorldOffsetX命中不了");
        }
        
        /// <summary>
        /// Same lookup as GetRealWorldOffsetX, for the Y offset.
        /// </summary>
        private AssetPropertyDistance GetRealWorldOffsetY(Asset textureAsset)
        {
            for (int i = 0; i < this.realWorldOffsetYPropertyNames.Length; i++)
            {
                string propertyName = this.realWorldOffsetYPropertyNames[i];
                AssetPropertyDistance assetPropertyDistance = textureAsset[propertyName] as AssetPropertyDistance;
                if (assetPropertyDistance != null)
                {
                    return assetPropertyDistance;
                }
            }
            throw new Exception("GetRealWorldOffsetY命中不了");
        }
        
        /// <summary>
        /// Same lookup, for the horizontal real-world scale that GetRealUV divides U by.
        /// </summary>
        private AssetPropertyDistance GetRealWorldScaleX(Asset textureAsset)
        {
            for (int i = 0; i < this.realWorldScaleXPropertyNames.Length; i++)
            {
                string propertyName = this.realWorldScaleXPropertyNames[i];
                AssetPropertyDistance assetPropertyDistance = textureAsset[propertyName] as AssetPropertyDistance;
                if (assetPropertyDistance != null)
                {
                    return assetPropertyDistance;
                }
            }
            throw new Exception("GetRealWorldScaleX命中不了");
        }
        
        /// <summary>
        /// Same lookup, for the vertical real-world scale that GetRealUV divides V by.
        /// </summary>
        private AssetPropertyDistance GetRealWorldScaleY(Asset textureAsset)
        {
            for (int i = 0; i < this.realWorldScaleYPropertyNames.Length; i++)
            {
                string propertyName = this.realWorldScaleYPropertyNames[i];
                AssetPropertyDistance assetPropertyDistance = textureAsset[propertyName] as AssetPropertyDistance;
                if (assetPropertyDistance != null)
                {
                    return assetPropertyDistance;
                }
            }
            throw new Exception("GetRealWorldScaleY命中不了");
        }
        
        // 获取 mesh 的 uv 相对于 texture 的 uv，其值一般为 (0, 1)
        //此方法主要为了比较每个模型的纹理贴图的缩放比例和材质缩放比例，然后来调整贴图，END
        public double[] GetRealUV(UV uv, RvtMaterial material)
        {
            // Returns null for an untextured material, and the caller then writes the raw UV.
            // Otherwise each mesh UV is divided by the texture's real-world scale in feet: U 6.0
            // with scale 2.0 gives 3.0.
            if (material.texture == null)
            {
                // 正常不可能。
                return null;
            }
            
            double realWorldScaleX = material.texture.realWorldScaleX;
            double realWorldScaleY = material.texture.realWorldScaleY;
            
            double u = uv.U / realWorldScaleX;
            double v = uv.V / realWorldScaleY;
            
            return new double[] { u, v };
        }
        
        /*
         * 保存各种类型的材质的实际的颜色。
         * 在renderingAsset工作
         * */
        private void ReadSchemaColor(Asset renderingAsset,ref RvtMaterial rvtMaterial)
        {
            // Only appearance assets are examined. The asset name selects the schema, sets
            // rvtMaterial.type and picks the property that holds the base colour; glazing and
            // hardwood colours come from their own helper classes, and tile shares the ceramic
            // type. An unknown schema changes nothing, and a known one whose colour is missing
            // sets only the type.
            if (renderingAsset == null || renderingAsset.Type != AssetPropertyType.Asset)
            {
                return;
            }
            
            string name = renderingAsset.Name;
            RvtColor schemaColor = null;
            if (name != null)
            {
                if(renderingAsset.AssetType==AssetType.Appearance)
                {
                    switch (name)
                    {
                        case "GenericSchema":
                        {
                            rvtMaterial.type = "generic";
                            schemaColor = this.GetSchemaColor(renderingAsset, "generic_diffuse");
                            break;
                        }
                        case "ConcreteSchema":
                        { 
                            rvtMaterial.type = "concrete";
                            schemaColor = this.GetSchemaColor(renderingAsset, "concrete_color");
                            break; 
                        }
                        case "GlazingSchema":
                        {
                            rvtMaterial.type = "glazing";
                           schemaColor = Glazing2018.GetSchemaColor(renderingAsset);
                            break;
                        }
                        case "CeramicSchema":
                        case "TileSchema" :{
                            rvtMaterial.type = "ceramic";
                            schemaColor = this.GetSchemaColor(renderingAsset, "ceramic_color");
                            break; 
                        }
                        case "WallPaintSchema":
                        {
                                
                            rvtMaterial.type = "wallpaint";
                            schemaColor = this.GetSchemaColor(renderingAsset, "wallpaint_color");
                            break;    
                        }
                        case "MetalSchema":
                        {
                            rvtMaterial.type = "metal";
                            schemaColor = this.GetSchemaColor(renderingAsset, "metal_color");
                            break;        
                        }
                        
                        
                        case "PlasticVinylSchema":
                        {
                            rvtMaterial.type = "plasticvinyl";
                            schemaColor = this.GetSchemaColor(renderingAsset, "plasticvinyl_color");
                            break;        
                        }
                        case "HardwoodSchema":
                        {
                            rvtMaterial.type = "hardwood";
                            schemaColor = Hardwood2018.GetSchemaColor(renderingAsset);
                            break;        
                        }
                        
                        
                    }    
                }
                
            }
            // A schema colour, when found, replaces the whole RGBA value set by SetColor.
            if (schemaColor != null)
            {
                rvtMaterial.color = schemaColor;
            }
        }
        
        /// <summary>
        /// Scans the asset's top-level properties for the tint colour and the tint toggle. The tint
        /// is applied only when the toggle is true and the colour is a four-value double array, in
        /// whatever order the two properties appear.
        /// </summary>
        private void ReadTintColor(Asset renderingAsset, ref RvtMaterial rvtMaterial)
        {
            bool tintEnabled = false;
            RvtColor tintColor = null;
            for (int i = 0; i < renderingAsset.Size; i++)
            {
                AssetProperty assetProperty = renderingAsset[i];
                string name = assetProperty.Name;
                if (name.Equals("common_Tint_color"))
                {
                    AssetPropertyDoubleArray4d assetPropertyDoubleArray4d = assetProperty as AssetPropertyDoubleArray4d;
                    if (assetPropertyDoubleArray4d != null)
                    {
                        IList<double> valueAsDoubles = assetPropertyDoubleArray4d.GetValueAsDoubles();
                        tintColor = new RvtColor(valueAsDoubles[0], valueAsDoubles[1], valueAsDoubles[2], valueAsDoubles[3]);
                    }
                }
                if (name.Equals("common_Tint_toggle"))
                {
                    AssetPropertyBoolean assetPropertyBoolean = assetProperty as AssetPropertyBoolean;
                    if (assetPropertyBoolean != null && assetPropertyBoolean.Value)
                    {
                        tintEnabled = true;
                    }
                }
            }
            if (tintEnabled && tintColor != null)
            {
                rvtMaterial.tint = tintColor;
            }
        }
        
        /// <summary>
        /// Returns the first property with the given name as RGBA when it is a four-value double
        /// array; a name match of any other type stops the search and yields null, as does no match
        /// at all.
        /// </summary>
        private RvtColor GetSchemaColor(Asset renderingAsset, string propertyName)
        {
            RvtColor color = null;
            for (int i = 0; i < renderingAsset.Size; i++)
            {
                AssetProperty assetProperty = renderingAsset[i];
                string name = assetProperty.Name;
                if (propertyName.Equals(name))
                {
                    if (assetProperty is AssetPropertyDoubleArray4d)
                    {
                        AssetPropertyDoubleArray4d assetPropertyDoubleArray4d = assetProperty as AssetPropertyDoubleArray4d;
                        if (assetPropertyDoubleArray4d != null)
                        {
                            IList<double> valueAsDoubles = assetPropertyDoubleArray4d.GetValueAsDoubles();
                            color = new RvtColor(valueAsDoubles[0], valueAsDoubles[1], valueAsDoubles[2], valueAsDoubles[3]);
                        }
                    }
                    break;
                }
            }
            return color;
        }
        
        /// <summary>
        /// If the chosen texture file name contains '_bump.' or '.bump.' (case-insensitive), it is
        /// dropped, and when more than one texture was collected the first non-bump one in
        /// tempTextures takes its place. Example: tempTextures [wood_bump.png, wood.png] ends with
        /// wood.png, while a single bump texture leaves the material untextured.
        /// </summary>
        private void LastValidate(RvtMaterial rvtMaterial)
        {
            if (rvtMaterial.texture != null)
            {
                // 有些材质的第一个纹理是置换纹理，并且 revit 中的 material 并无这个属性，剔除这类纹理
                if (rvtMaterial.texture.texture.ToLower().IndexOf("_bump.") != -1 || rvtMaterial.texture.texture.ToLower().IndexOf(".bump.") != -1)
                {
                    rvtMaterial.texture = null;
                    // 此处剔除 bump 纹理。
                    if (this.tempTextures.Count > 1)
                    {
                        for (int i = 0; i < this.tempTextures.Count; i++)
                        {
                            RvtTexture rvtTexture = this.tempTextures[i];
                            string texture = rvtTexture.texture;
                            if (texture.ToLower().IndexOf("_bump.") == -1 && texture.ToLower().IndexOf(".bump.") == -1)
                            {
                                rvtMaterial.texture = rvtTexture;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
