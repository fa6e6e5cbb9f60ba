// Stand-in for the EvreMex host application, which cannot be had: the host types that the IdeaMap
// plug-in calls, with only the members that it calls, plus what the host needs to make a form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EvreMex
{
	public enum EnableType { TransComp }

	public enum UpdateType { Modify, Delete }

	[Flags]
	public enum DBAttrType { Title = 1, Thumbnail = 2 }

	public struct DBAttributedData
	{
		public string title;
		public Image thumbnail;
	}

	/// <summary>A plug-in form that the main window hosts as an MDI child.</summary>
	public interface IVVForm
	{
		ToolStrip MainToolStrip { get; }
		ToolStrip SubToolStrip { get; }
		StatusStrip StatusStrip { get; }
		TreeNode ProjectNode { get; }
		EnableType EnableMenus { get; }
		void OnClickSave(bool saveas);
		void OnClickPrint();
	}

	public interface IReceiveCard
	{
		void ReceiveCard(int[] index);
	}

	public interface INotifyUpdate
	{
		void NotifyUpdate(UpdateType type, IFirebirdTable ftable, object[] param);
	}

	/// <summary>Rows of a query, each a Hashtable of column name to value.</summary>
	public interface IFbResult : IEnumerable
	{
		void Close();
	}

	public interface IFirebird
	{
		bool ReadMember { get; }
		bool ExistTable(string name);
		IFbResult ExecCommand(string sql);
		int ExecNonQuery(string sql);
		IFirebirdTable CreateIFirebirdTable(string name);
		void MergeData(string table, List<DictionaryEntry> data, string key);
	}

	/// <summary>A card table: a number, a title and a thumbnail per card.</summary>
	public interface IFirebirdTable
	{
		string TableName { get; }
		int MinNumber { get; }
		bool ExistNumber(int number);
		int GetSkippedNumber(int number, int step);
		DBAttributedData GetAttributedValue(DBAttrType type, int number);
		IFirebird IFirebird { get; }
	}
}

namespace EvreMex.Plugin
{
	public interface IVVCardFormPlugin
	{
		string PluginName { get; }
		/// <summary>Hands the plug-in the host's helper; returns a palette to dock, or null.</summary>
		Control Initialize(VVUtility util);
		IVVForm CreateForm(TreeNode node, IFirebirdTable table);
	}

	public interface IVVReceivable
	{
		Type FormType { get; }
	}
}
