using System;
using System.Collections.Generic;
using System.Drawing;

namespace EvreMex.Plugin.IdeaMap
{
	/// <summary>
	/// The state of a shape that both kinds share, kept for undo and redo.
	/// </summary>
	public class ShapeData{
		public RectangleF rect;
		public string text;
		public string fontname;
		public Color bgcolor, fgcolor, lncolor;
		protected ShapeData(Shape s){
			rect = s.Bounds;
			text = s.Text;
			fontname = s.FontName;
			bgcolor = s.BGColor;
			fgcolor = s.FGColor;
			lncolor = s.LineColor;
		}
		public virtual void Restore(Shape s){
			s.Bounds = rect;
			s.Text = text;
			s.FontName = fontname;
			s.BGColor = bgcolor;
			s.FGColor = fgcolor;
			s.LineColor = lncolor;
		}
	}

	/// <summary>
	/// A box's state: its card, kind and links, with the arrow that each far end keeps toward it.
	/// </summary>
	public class DiagramData : ShapeData{
		public int index;
		public DiagramType type;
		public DiagramShape.ConnectShape[] connects;
		public bool[] fararrows;
		public DiagramData(DiagramShape s) : base(s){
			index = s.Index;
			type = s.DiagramType;
			connects = s.CloneConnectData();
			fararrows = new bool[connects.Length];
			for(int i=0; i<connects.Length; i++){
				ConnectData far;
				fararrows[i] = connects[i].shape.ConnectData.TryGetValue(s, out far) && far.arrow;
			}
		}
		/// <summary>
		/// Puts back the links on both ends: links that the state lacks are removed from the far
		/// boxes, and the far ends of its links are written again.
		/// </summary>
		public override void Restore(Shape s){
			base.Restore(s);
			DiagramShape ds = (DiagramShape)s;
			ds.Index = index;
			ds.DiagramType = type;
			foreach(DiagramShape far in ds.ConnectData.Keys){
				far.ConnectData.Remove(ds);
			}
			ds.ConnectData.Clear();
			for(int i=0; i<connects.Length; i++){
				ConnectData cd = connects[i].data, back = new ConnectData();
				ds.ConnectData[connects[i].shape] = new ConnectData{ arrow = cd.arrow, linetype = cd.linetype, ori_src = cd.ori_src, ori_dest = cd.ori_dest };
				back.arrow = fararrows[i];
				back.linetype = cd.linetype;
				back.ori_src = cd.ori_dest;
				back.ori_dest = cd.ori_src;
				connects[i].shape.ConnectData[ds] = back;
			}
		}
	}

	/// <summary>
	/// A label's state: its kind and angle besides the shared state.
	/// </summary>
	public class LabelData : ShapeData{
		public LabelType type;
		public int angle;
		public LabelData(LabelShape s) : base(s){
			type = s.Type;
			angle = s.Angle;
		}
		public override void Restore(Shape s){
			base.Restore(s);
			((LabelShape)s).Type = type;
			((LabelShape)s).Angle = angle;
		}
	}

	/// <summary>
	/// One shape's part of an undo step: before null, the shape was added at position; after null,
	/// it was deleted from position; both set, it changed.
	/// </summary>
	public class ShapeDataBF{
		public int position;
		public ShapeData before;
		public ShapeData after;
		public ShapeDataBF(int position, ShapeData before, ShapeData after){
			this.position = position;
			this.before = before;
			this.after = after;
		}
	}

	/// <summary>
	/// The undo and redo steps of a map. Each step maps the shapes it touched to their states
	/// before and after.
	/// </summary>
	public class ShapeHistory{
		private IFirebirdTable table;
		private List<DiagramShape> diagram_list;
		private List<LabelShape> label_list;
		private List<Dictionary<Shape, ShapeDataBF>> steps = new List<Dictionary<Shape, ShapeDataBF>>();
		private int pos = 0;
		public ShapeHistory(IFirebirdTable table, List<DiagramShape> diagram_list, List<LabelShape> label_list){
			this.table = table;
			this.diagram_list = diagram_list;
			this.label_list = label_list;
		}
		public bool CanUndo{
			get{ return pos > 0; }
		}
		public bool CanRedo{
			get{ return pos < steps.Count; }
		}
		/// <summary>
		/// Records one step, dropping the steps that could have been redone; an empty step records
		/// nothing.
		/// </summary>
		public void Append(Dictionary<Shape, ShapeDataBF> step){
			if(step.Count == 0) return;
			steps.RemoveRange(pos, steps.Count-pos);
			steps.Add(step);
			pos = steps.Count;
		}
		public void Clear(){
			steps.Clear();
			pos = 0;
		}
		public void Undo(){
			if(!CanUndo) return;
			pos--;
			Apply(steps[pos], false);
		}
		public void Redo(){
			if(!CanRedo) return;
			Apply(steps[pos], true);
			pos++;
		}
		private void Apply(Dictionary<Shape, ShapeDataBF> step, bool forward){
			List<KeyValuePair<Shape, ShapeDataBF>> entries = new List<KeyValuePair<Shape, ShapeDataBF>>(step);
			// Shapes come back at their old positions, lowest first, so each lands where it was.
			entries.Sort(delegate(KeyValuePair<Shape, ShapeDataBF> x, KeyValuePair<Shape, ShapeDataBF> y){ return x.Value.position-y.Value.position; });
			foreach(KeyValuePair<Shape, ShapeDataBF> kvp in entries){
				ShapeData from = forward ? kvp.Value.before : kvp.Value.after;
				ShapeData to = forward ? kvp.Value.after : kvp.Value.before;
				DiagramShape ds = kvp.Key as DiagramShape;
				if(to == null){
					if(ds != null){
						foreach(DiagramShape far in ds.ConnectData.Keys){
							far.ConnectData.Remove(ds);
						}
						ds.ConnectData.Clear();
						diagram_list.Remove(ds);
					}else{
						label_list.Remove((LabelShape)kvp.Key);
					}
					continue;
				}
				if(from == null){
					if(ds != null){
						diagram_list.Insert(Math.Min(kvp.Value.position, diagram_list.Count), ds);
					}else{
						label_list.Insert(Math.Min(kvp.Value.position, label_list.Count), (LabelShape)kvp.Key);
					}
				}
				to.Restore(kvp.Key);
				if(ds != null){
					IdeaMapForm.UpdateIndex(table, ds, ds.Index);
				}
			}
			foreach(Shape s in step.Keys){
				if(s is DiagramShape && diagram_list.Contains((DiagramShape)s)){
					((DiagramShape)s).UpdateShapeConnectLine();
				}
			}
		}
	}
}
