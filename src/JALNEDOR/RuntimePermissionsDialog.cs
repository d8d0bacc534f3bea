/*
 * Holds the language and the title, message and button text for a permission dialog. Unity can
 * serialize it, and the properties only read it.
 */
using System;
using UnityEngine;

namespace JALNEDOR
{
	[Serializable]
	public class RuntimePermissionsDialog
	{
		[SerializeField]
		protected SystemLanguage _language;

		[SerializeField]
		protected string _title;

		[SerializeField]
		protected string _messsge;

		[SerializeField]
		protected string _button;

		public RuntimePermissionsDialog(SystemLanguage language, string title, string messsge, string button)
		{
			this._language = language;
			this._title = title;
			this._messsge = messsge;
			this._button = button;
		}

		public SystemLanguage SystemLanguage
		{
			get { return this._language; }
		}

		public string Title
		{
			get { return this._title; }
		}

		public string Messsge
		{
			get { return this._messsge; }
		}

		public string Button
		{
			get { return this._button; }
		}
	}
}
