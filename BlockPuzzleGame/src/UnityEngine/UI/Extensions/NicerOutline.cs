// based on UnityEngine UI outline
namespace UnityEngine.UI.Extensions
{
	/// <summary>
	/// Draws eight offset copies of the graphic's mesh in the effect colour, at the four corners
	/// and four sides of the effect distance, beneath the original.
	/// </summary>
	[AddComponentMenu("UI/Effects/Extensions/Nicer Outline")]
	public class NicerOutline : BaseMeshEffect
	{
		[SerializeField]
		private Color m_EffectColor = new Color(0,0,0,0.5f);
		[SerializeField]
		private Vector2 m_EffectDistance = new Vector2(1f,-1f);
		[SerializeField]
		private bool m_UseGraphicAlpha = true;

		public Color effectColor
		{
			get { return m_EffectColor; }
			set
			{
				m_EffectColor = value;
				if (graphic != null)
					graphic.SetVerticesDirty();
			}
		}

		public Vector2 effectDistance
		{
			get {return m_EffectDistance;}
			set
			{
				// Each component is clamped to -600..600 before the comparison, so (700, -1)
				// becomes (600, -1); an unchanged value skips the rebuild.
				if (value.x > 600)
					value.x = 600;
				if (value.x < -600)
					value.x = -600;
				if (value.y > 600)
					value.y = 600;
				if (value.y < -600)
					value.y = -600;

				if (m_EffectDistance == value)
					return;

				m_EffectDistance = value;

				if (graphic != null)
					graphic.SetVerticesDirty();
			}
		}
		
		public bool useGraphicAlpha
		{
			get { return m_UseGraphicAlpha; }
			set
			{
				m_UseGraphicAlpha = value;
				if (graphic != null)
					graphic.SetVerticesDirty();
			}
		}
		

		protected void ApplyShadowZeroAlloc(System.Collections.Generic.List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			UIVertex vt;

			// Ask Unity to change mono heap size up to the required state.
			// It helps to prevent garbage collection on NicerOutline.cs:59, NicerOutline.cs:61 runtime
			int requiredCapacity = verts.Count * 2;
			if(verts.Capacity < requiredCapacity)
				verts.Capacity = requiredCapacity;
			
			// Each source vertex is copied to the end of the list, and its own slot becomes the
			// shifted, recoloured copy. After the pass the shadow occupies start..end, and the
			// untouched vertices sit after it for the next pass.
			for (int i = start; i < end; ++i)
			{
				vt = verts[i];
				verts.Add(vt);

				Vector3 v = vt.position;
				v.x += x;
				v.y += y;
				vt.position = v;
				var newColor = color;
				if( m_UseGraphicAlpha )
					newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
				vt.color = newColor;
				verts[i] = vt;
			}
		}

		protected void ApplyShadow(System.Collections.Generic.List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			// Ask Unity to change mono heap size up to the required state.
			// It helps to prevent garbage collection on NicerOutline.cs:59, NicerOutline.cs:61 runtime
			int requiredCapacity = verts.Count * 2;
			if(verts.Capacity < requiredCapacity)
				verts.Capacity = requiredCapacity;
			ApplyShadowZeroAlloc(verts, color, start, end, x, y);
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
			return;

			var verts = new System.Collections.Generic.List<UIVertex>();
			vh.GetUIVertexStream(verts);

			Text textComponent = GetComponent<Text>();

			float newDist = 1f; // used to scale the effect distance
			// Example: a best-fit size of 14 with a maximum of 30 gives 14 / 29, about 0.48, so a
			// distance of 2 becomes about 0.97.
			if(textComponent && textComponent.resizeTextForBestFit) {
				//Scale effect distance for auto-sized text
				newDist = (float)textComponent.cachedTextGenerator.fontSizeUsedForBestFit / (textComponent.resizeTextMaxSize - 1);
			}
			float x = effectDistance.x * newDist;
			float y = effectDistance.y * newDist;

			// Each pass shades the block that the previous pass moved to the end, so the original
			// vertices end up last and draw over all eight shadows; a mesh of 6 vertices grows to
			// 54.
			var start = 0;
			var end = verts.Count;
			ApplyShadow(verts,effectColor, start, end, x, y );

			start = end;
			end = verts.Count;
			ApplyShadow(verts,effectColor, start, end, x, -y );

			start = end;
			end = verts.Count;
			ApplyShadow(verts,effectColor, start, end, -x, y );

			start = end;
			end = verts.Count;
			ApplyShadow(verts,effectColor, start, end, -x, -y );

			start = end;
			end = verts.Count;
			ApplyShadow(verts, effectColor, start, end, x, 0 );

			start = end;
			end = verts.Count;
			ApplyShadow(verts, effectColor, start, end, -x, 0 );

			start = end;
			end = verts.Count;
			ApplyShadow(verts, effectColor, start, end, 0, y );

			start = end;
			end = verts.Count;
			ApplyShadow(verts, effectColor, start, end, 0, -y );

			// The stream is a triangle list, so it is written back with AddUIVertexTriangleStream.
			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
