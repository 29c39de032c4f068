using System.Reflection;
using UnityEngine;

namespace PrivaRa
{
	/// <summary>
	/// The shape a dialog's prefab gives its widgets where the dialog's code relies on it: which
	/// widgets sit together on a panel, which templates carry a row or slot script, how many
	/// elements an array holds. GkUIManager applies it to a dialog it makes, after the dialog's own
	/// fields got their blank objects and before its Start. A dialog class X is shaped by a method
	/// "Shape" + X taking the dialog, in any part of this class; a dialog without one keeps its
	/// blank objects as they are.
	/// </summary>
	public static partial class GkDialogPrefab
	{
		public static void Shape(UIBaseDialog pkDialog)
		{
			MethodInfo pkShape = typeof(GkDialogPrefab).GetMethod("Shape" + pkDialog.GetType().Name, BindingFlags.Static | BindingFlags.NonPublic);
			if (pkShape != null)
				pkShape.Invoke(null, new object[] { pkDialog });
		}

		/// <summary>
		/// Puts the widgets of the named fields on one panel under the dialog (a panel with an Image
		/// when asked), as the prefab holds them. Returns the panel.
		/// </summary>
		static GameObject MakePanel(Component pkDialog, string szPanel, bool bImage, params string[] szFields)
		{
			GameObject goPanel = new GameObject(szPanel);
			goPanel.transform.SetParent(pkDialog.transform, false);
			if (bImage)
				goPanel.AddComponent<UnityEngine.UI.Image>();

			PutOn(pkDialog, goPanel.transform, szFields);
			return goPanel;
		}

		/// <summary>
		/// Puts the widgets of the named fields (each element of an array field) under an object of
		/// the dialog, such as an area the dialog shows and hides as a whole.
		/// </summary>
		static void PutOn(Component pkDialog, Transform trParent, params string[] szFields)
		{
			foreach (string szField in szFields)
			{
				object pkValue = pkDialog.GetType().GetField(szField, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(pkDialog);
				object[] arValues = (pkValue is System.Array) ? (object[])pkValue : new object[] { pkValue };
				foreach (object pkWidget in arValues)
				{
					Transform trWidget = (pkWidget is GameObject) ? ((GameObject)pkWidget).transform : ((Component)pkWidget).transform;
					trWidget.SetParent(trParent, false);
				}
			}
		}

		/// <summary>
		/// The elements an array field of the prefab holds: blank ones are added or let go, so the
		/// array has that many.
		/// </summary>
		static T[] SetCount<T>(Component pkDialog, T[] arWidgets, string szField, int nCount) where T : Component
		{
			T[] arResult = new T[nCount];
			for (int i = 0; i < arWidgets.Length; i++)
			{
				if (i < nCount)
					arResult[i] = arWidgets[i];
				else if (arWidgets[i] != null)
					Object.DestroyImmediate(arWidgets[i].gameObject);
			}
			for (int i = arWidgets.Length; i < nCount; i++)
			{
				GameObject goWidget = new GameObject(szField + "[" + i + "]");
				goWidget.transform.SetParent(pkDialog.transform, false);
				arResult[i] = goWidget.AddComponent<T>();
			}
			return arResult;
		}

		/// <summary>
		/// The script a template or slot object of the prefab carries beside its own widget.
		/// </summary>
		static T AddScript<T>(Component pkWidget) where T : Component
		{
			T pkScript = pkWidget.GetComponent<T>();
			if (pkScript == null)
				pkScript = pkWidget.gameObject.AddComponent<T>();
			return pkScript;
		}
	}
}
