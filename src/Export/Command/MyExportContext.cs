/*
 * Implements Revit's IExportContext so a custom export of a view streams its geometry into RvtBim.
 * During traversal the per-element state lives in the Current* fields. OnElementBegin sets
 * CurrentElement and exports the product, OnMaterial sets CurrentRvtMaterial, OnPolymesh appends
 * faces to CurrentRvtShape, and OnInstanceEnd or OnElementEnd store that shape as a shape instance
 * and reset the state. Finish writes rvtBim and the product tree under exportDir.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Color = System.Drawing.Color;
using ComboBox = System.Windows.Forms.ComboBox;
using MessageBox = Autodesk.Revit.UI.TaskDialog;
using Point = Autodesk.Revit.DB.Point;
using Reference = Autodesk.Revit.DB.Reference;
using Export.Biz;
using Export.Entity;

namespace Export.Command
{
	/// <summary>
	///      用MyExportContext用来IFCExporter构建实体数据信息。
	/// </summary>
	public class MyExportContext: IExportContext
	{
		public Autodesk.Revit.ApplicationServices.Application app;
		public Document document;
		public RvtBim rvtBim;
		public ProductManager productManager;
		public MaterialManager materialManager;
		public RPCManager rpcManager;
		public ProductTreeManager treeManager;
		/// <summary>
		/// Element whose geometry is being traversed; it is cleared at the end of OnElementEnd.
		/// </summary>
		public Element CurrentElement;
		
		public Transform CurrentTransform;// 存储当前的群组的转换矩阵
		public RvtMaterial CurrentRvtMaterial;
		/// <summary>
		/// Set by OnRPC; when the element produced no mesh, OnElementEnd exports it through
		/// rpcManager instead.
		/// </summary>
		public bool CurrentRPC;
		// 存储当前的Revit几何形状，如果因为是RPC引起的，
		// 会有特殊的处理逻辑，详见OnElementEnd,在这里
		public RvtShape CurrentRvtShape;

		public RvtShapeInstance CurrentInstance;// 存储当前的几何实例
		public String exportDir;
		
		private bool cancelled = false;//是否已经取消,一般来說是用戶取消了
		

		public MyExportContext(Autodesk.Revit.ApplicationServices.Application app, Document document, String exportDir)
		{
			this.app = app;
			this.document = document;
			this.exportDir = exportDir;
			
			this.rvtBim = new RvtBim();
			//用ticks表示：2018年11月1日 10:21:35 的tick数是：636763764954710000
			//用这个标记工程产生的时间戳，可以判断：
			//1、如果重复生成的话，工程有修改，外界可以根据这个判断使用缓存。
			rvtBim.demand = DateTime.Now.Ticks.ToString();
			rvtBim.SetName(document.Title);

			// The managers are built after rvtBim exists, because MaterialManager's constructor
			// writes the texture folder and its fallback materials into rvtBim.
			productManager = new ProductManager(this);
			materialManager = new MaterialManager(this);
			rpcManager = new RPCManager(this);
			this.treeManager = new ProductTreeManager(this);

		}



		public bool Start()
		{
			return true;
		}
		
		// 导出收尾
		public void Finish()
		{
			// The tree output goes to exportDir joined with rvtBim.name.
			SaveManager saveManager = new SaveManager(rvtBim,exportDir);
			saveManager.Save();
			this.treeManager.Save(exportDir+Path.DirectorySeparatorChar+rvtBim.name);
		}

		public bool IsCanceled() {
			return this.cancelled;
		}
		/*
		 * 当前视图节点开始处理
		 * */
		public RenderNodeAction OnViewBegin(ViewNode node)
		{
			// Requests detail level 8 for the tessellation of everything in this view.
			node.LevelOfDetail = 8;
			return RenderNodeAction.Proceed;
		}
		
		public void OnViewEnd(ElementId elementId)
		{
		}
		
		/*
		 * 
		 * 当当前节点开始处理
		 * */
		public RenderNodeAction OnElementBegin(ElementId elementId)
		{
			CurrentElement = this.document.GetElement(elementId);
			
			
			if (CurrentElement == null)
			{
				return RenderNodeAction.Skip;
			}

			productManager.ExportProduct(CurrentElement);
			
			return RenderNodeAction.Proceed;
		}
		/*
		* 
		* 当当前节点终止处理
		* */
		public void OnElementEnd(ElementId elementId)
		{
		    //处理植物类型的产品
			if (CurrentRPC && CurrentRvtShape == null)
			{
				// An RPC element that produced no mesh is exported by rpcManager rather than as a
				// shape.
				if (CurrentElement != null)
				{
					this.rpcManager.ExportFamilyInstance(CurrentElement);
				}
			}

			// Reset so the flag does not carry over to the next element.
			CurrentRPC = false;
			
			// 处理三维图元实体，添加mesh
			if (CurrentRvtShape != null)
			{
				// Geometry not consumed by OnInstanceEnd becomes a shape instance with no
				// transform. AddShape returns the mesh id and a flag, and area and volume are
				// computed only when that flag is false.
				RvtProduct product = productManager.GetProduct(CurrentElement);
				
				CurrentInstance = new RvtShapeInstance();

				product.shapeInstance.Add(CurrentInstance);

				var tuple = rvtBim.AddShape(this.CurrentRvtShape,product.catId);

				CurrentInstance.meshId = tuple.Item1;

				if (!tuple.Item2)
				{
					AreaVolumev areaVolume = new AreaVolumev();
					areaVolume.GetData(CurrentElement);
					CurrentRvtShape.area = areaVolume.Area;
					CurrentRvtShape.volumev = areaVolume.Volumev;
				}
			}
			// Clears the per-element state so the next element starts fresh.
			CurrentRvtShape = null;
			CurrentInstance = null;
			this.CurrentTransform = null;

			this.treeManager.AddElement(CurrentElement);
			CurrentElement = null;
		}
		
		/*
		 * 群组节点开始
		 * */
		public RenderNodeAction OnInstanceBegin(InstanceNode node)
		{
			return RenderNodeAction.Proceed;
		}
		
		/*
		 * 群组节点结束
		 * */
		public void OnInstanceEnd(InstanceNode node)
		{
			// Geometry gathered inside the instance node is stored as its own shape instance, so
			// one element can own several instances; a non-identity node transform is stored on
			// that instance through productManager.
			if (CurrentRvtShape != null)
			{
				RvtProduct product = productManager.GetProduct(CurrentElement);
				
				CurrentInstance = new RvtShapeInstance();

				product.shapeInstance.Add(CurrentInstance);

				var tuple = rvtBim.AddShape(CurrentRvtShape, product.catId);
				CurrentInstance.meshId = tuple.Item1;

				if (!tuple.Item2)
				{
					//为了保存面积和体积
					AreaVolumev areaVolume = new AreaVolumev();
					areaVolume.GetData(CurrentElement);

					CurrentRvtShape.area = areaVolume.Area;
					CurrentRvtShape.volumev = areaVolume.Volumev;
				}

				this.CurrentTransform = null;
				CurrentRvtShape = null;

				//宏系统的节点变换。
				Transform transform = node.GetTransform();
				//设置当前的节点的transform矩阵信息
				if (!transform.Equals(Transform.Identity))
				{
					this.CurrentTransform = transform;
					this.productManager.SetTransform(CurrentInstance, CurrentTransform);
				}
			}
			CurrentInstance = null;
		}
		

		/*
		 * 设置当前的材料节点
		 * */
		public void OnMaterial(MaterialNode node)
		{
			ElementId materialId = node.MaterialId; // get the materialId of a node
			
			// Each material node switches the material that the following polymeshes use;
			// MaterialManager caches converted materials.
			this.CurrentRvtMaterial = materialManager.GetRvtMaterial(this.CurrentElement,materialId);
		}

		
		/*
		 * 面开始节点
		 * */
		public RenderNodeAction OnFaceBegin(FaceNode node)
		{
			return RenderNodeAction.Proceed;
		}
		
		
		/*
		 * 面结束节点
		 * */
		public void OnFaceEnd(FaceNode node)
		{
		}
		
		
		/*
		 * 网格几何节点
		 * */
		public void OnPolymesh(PolymeshTopology node)
		{
			// The first polymesh of an element or instance creates the shape, and later ones add
			// faces to it.
			if (this.CurrentRvtShape == null)
			{
				this.CurrentRvtShape = new RvtShape();
			}
			RvtFace rvtFace = new RvtFace();
			// Relies on a preceding OnMaterial having set CurrentRvtMaterial.
			rvtFace.materialId = this.CurrentRvtMaterial.materialId;
			
			IList<XYZ> points = node.GetPoints();
			// vCount is the point count, while v holds three values per point.
			rvtFace.vCount = points.Count;
			
			foreach (XYZ xyz in points)
			{
				rvtFace.v.Add(CommonTools.GetMeter(xyz.X));
				rvtFace.v.Add(CommonTools.GetMeter(xyz.Y));
				rvtFace.v.Add(CommonTools.GetMeter(xyz.Z));
			}
			
			IList<XYZ> normals = node.GetNormals();
			// Per-point normals give one triple per vertex; otherwise only the first normal is
			// kept, as a single triple for the whole face.
			if (node.DistributionOfNormals == DistributionOfNormals.AtEachPoint)
			{
				foreach (XYZ normal in normals)
				{
					rvtFace.normals.Add(CommonTools.GetDecimal(normal.X,2));
					rvtFace.normals.Add(CommonTools.GetDecimal(normal.Y,2));
					rvtFace.normals.Add(CommonTools.GetDecimal(normal.Z,2));
				}
			}
			else
			{
				XYZ normalOne = normals[0];
				rvtFace.normals.Add(CommonTools.GetDecimal(normalOne.X,2));
				rvtFace.normals.Add(CommonTools.GetDecimal(normalOne.Y,2));
				rvtFace.normals.Add(CommonTools.GetDecimal(normalOne.Z,2));
			}
			if (CurrentRvtMaterial.texture != null) {
				// Marks faces whose UVs were divided by the texture's real-world scale in
				// GetRealUV.
				rvtFace.scale = true;
			}
			
			IList<UV> uvs = node.GetUVs();
			
			foreach (UV uv in uvs)
			{
				// For untextured materials GetRealUV returns null, so the raw UV is written.
				double[] realUV = this.materialManager.GetRealUV(uv, CurrentRvtMaterial);
				if (realUV != null)
				{
					double u = realUV[0];
					double v = realUV[1];
					
					rvtFace.uv.Add(CommonTools.GetDecimal(u,5));
					rvtFace.uv.Add(CommonTools.GetDecimal(v,5));
				}
				else
				{
					rvtFace.uv.Add(CommonTools.GetDecimal(uv.U,5));
					rvtFace.uv.Add(CommonTools.GetDecimal(uv.V,5));
				}
			}
			
			IList<PolymeshFacet> facets = node.GetFacets();
			foreach (PolymeshFacet facet in facets)
			{
				// Facet indices refer to this face's own vertex list, three per triangle.
				rvtFace.indices.Add(facet.V1);
				rvtFace.indices.Add(facet.V2);
				rvtFace.indices.Add(facet.V3);
			}
			CurrentRvtShape.AddFace(rvtFace);
		}
		
		public void OnRPC(RPCNode node)
		{
			this.CurrentRPC = true;
		}
		
		public void OnLight(LightNode node)
		{
		}
		
		public RenderNodeAction OnLinkBegin(LinkNode node)
		{
			// 群组中包含关联的需要特殊处理
			if (this.CurrentTransform != null)
			{
				// Linked models are skipped. Inside a transformed instance, the link transform is
				// folded into CurrentTransform, and OnLinkEnd clears it.
				this.CurrentTransform = this.CurrentTransform.Multiply(node.GetTransform());
			}
			return RenderNodeAction.Skip;
		}
		
		public void OnLinkEnd(LinkNode node)
		{
			this.CurrentTransform = null;
		}
	}
}
