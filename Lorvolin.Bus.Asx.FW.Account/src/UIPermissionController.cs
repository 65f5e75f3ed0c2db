/*
 * Shows or hides controls placed in the designer according to the logged-on user's command groups.
 * As an extender provider it attaches two properties to any object with a public bool Visible
 * property: a flag marking it as managed, and the command group it needs. Both are kept in
 * dictionaries keyed by the object. Whenever either property is set, and on every Refresh, a
 * managed target with a non-empty group gets Visible set to the result of
 * PermissionController.QueryCommandCategory. The constructors subscribe to the singleton's load
 * and unload events so that each login change refreshes all managed targets; Dispose removes those
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Windows.Forms;

namespace Lorvolin.Bus.Asx.FW.Account
{
	/// <summary>
	/// アプリケーションのユーザーインターフェース周りの権限制御処理を担うコンポーネントが継承すべきpublicメンバを定義します。
	/// </summary>
	/// <remarks>
	/// 下記を参考に、運送屋ヘッダー下に、権限制御対象を含めたコンポーネントを配置します。
	/// <seealso href="..\Specification\権限制御インターフェースについて.XPS"/>
	/// </remarks>
	[ProvideProperty("IsManageTarget", typeof(object))]
	[ProvideProperty("CommandCategoryName", typeof(object))]
	public class UIPermissionController : Component, IExtenderProvider
	{
		/// <summary>
		/// プロパティIsManageTargetの値がtrueになっているコンポーネントが未管理状態であることを示す文字列。
		/// </summary>
		public const string UnmanagedControlCommandCategoryName = "";

		/// <summary>
		/// プロパティIsManageTargetの値がtrueになっているコンポーネントが未管理状態であることを示す文字列。
		/// PC間連携時のリアルタイムカメラ制御に対応した場合に設定される可能性がある。
		/// </summary>
		public const string UnmanagedControlCommandName = "";

		/// <summary>
		/// カメラ種別IDが未選択状態であることを示す値。
		/// DBのT_カメラ機器情報.カメラ機器IDは（表示スタート機器は1オリジン、ムービー機器はオリジンが1000）だが行数の最小値が1なので0はない。
		/// </summary>
		public const int TargetEquipmentNotSelect = -1;

		/// <summary>
		/// このコンポーネントの <see cref="Refresh()" /> メソッドの実行に先だって発生するイベント。
		/// </summary>
		public event EventHandler UIRefreshing;
		/// <summary>
		/// このコンポーネントの <see cref="Refresh()" /> メソッドの実行後に発生するイベント。
		/// </summary>
		public event EventHandler UIRefreshed;

		#region プロパティとその格納先メンバ

		/// <summary>
		/// 渡されたオブジェクトがバインドできるコントロールであるかどうかを参照します。
		/// 現在のユーザーインターフェースの権限を制御しようとしている場合は<see langword="true" />であり、
		/// そのような処理を行っていない場合のオブジェクトには<paramref name="extendee"/>にこのオブジェクトをバインドしたいときは<see langword="false" />を返します。
		/// </summary>
		/// <param name="extendee">このオブジェクトで有することができるプロパティを提供できるかどうかが未判定のオブジェクト。</param>
		public bool CanExtend(object extendee)
		{
			// nullならば弾く
			if (extendee == null)
				throw new ArgumentNullException("extendee");

			// 見えるか見えないか + 任意のオブジェクトが参照する利用可能なメニュー、この２つに依存するのでVisibleプロパティは必ず必要
			return extendee.GetType().GetProperty("Visible", typeof(bool)) != null;
		}

		/// <summary>
		/// コンポーネント管理対象オブジェクトが現在の権限情報に準拠したデータ状態であることを調べます。
		/// このメソッドの呼び出しに伴い、<see cref="UIRefreshing"/>イベントおよび<see cref="UIRefreshed"/>イベントが発生します。
		/// </summary>
		public void Refresh()
		{
			// このコンポーネントのRefreshを呼び出すときはこのデリゲートの実行中に呼び、
			// UIPermissionControllerの紐付けられているオブジェクトのUI編集ロジックを記述する
			if (this.UIRefreshing != null)
				this.UIRefreshing(this, new EventArgs());

			// Only targets whose flag is true are updated; targets switched off keep whatever
			// visibility they last had.
			foreach (KeyValuePair<object, bool> item in this._isManageTargetPropTable)
			{
				if (item.Value)
				{
					changeUICondition(item.Key);
				}
			}

			if (this.UIRefreshed != null)
				this.UIRefreshed(this, new EventArgs());
		}


		/// <summary>
		/// Refresh walks this table, so only objects whose flag has been set at least once are ever
		/// refreshed.
		/// </summary>
		private Dictionary<object, bool> _isManageTargetPropTable = new Dictionary<object, bool>();

		/// <summary>
		/// 任意のオブジェクトに用意されたプロパティ IsManageTarget の値を返します。
		/// </summary>
		/// <param name="target">プロパティ値を取得するコンポーネントを扱った参照。</param>
		/// <returns>対象のコンポーネントの取得または設定が可能ならばtrue、そうでなければfalseを返します。</returns>
		[UIPermissionControllerPropertyCategory("Permission Control")]
		public bool GetIsManageTarget(object target)
		{
			// Unknown objects count as unmanaged instead of throwing.
			return (_isManageTargetPropTable.ContainsKey(target) && _isManageTargetPropTable[target]);
		}

		/// <summary>
		/// 任意のオブジェクトに用意されたプロパティ IsManageTarget の値を設定します。
		/// </summary>
		/// <param name="target">プロパティ値を設定するコンポーネントを扱った参照。</param>
		/// <param name="value">設定する値。</param>
		[UIPermissionControllerPropertyCategory("Permission Control")]
		public void SetIsManageTarget(object target, bool value)
		{
			if (_isManageTargetPropTable.ContainsKey(target))
			{
				_isManageTargetPropTable[target] = value;
			}
			else
			{
				_isManageTargetPropTable.Add(target, value);
			}

			// Each setter re-evaluates the target, so whichever property is set last applies the
			// visibility. Nothing changes until both a true flag and a group name are present.
			changeUICondition(target);
		}

		private Dictionary<object, string> _commandCategoryNamePropTable = new Dictionary<object, string>();

		/// <summary>
		/// 任意のオブジェクトに用意されたプロパティ CommandCategoryName の値を返します。
		/// </summary>
		/// <param name="target">プロパティ値を取得するコンポーネントを扱った参照。</param>
		/// <returns>対象のコンポーネントが管理されていない場合は空文字列、それ以外はコンポーネントが編集を要求するコマンドグループを返します。</returns>
		[UIPermissionControllerPropertyCategory("Permission Control")]
		public string GetCommandCategoryName(object target)
		{
			// An unmanaged target reports the unmanaged name even if a group was stored for it,
			// and changeUICondition then leaves it alone.
			if (this.GetIsManageTarget 	(target))
			{
				if (this._commandCategoryNamePropTable.ContainsKey(target))
				{
					return this._commandCategoryNamePropTable[target];
				}
				else
				{
					return UnmanagedControlCommandCategoryName;
				}
			}
			else
			{
				return UnmanagedControlCommandCategoryName;
			}

		}

		/// <summary>
		/// 任意のオブジェクトに用意されたプロパティ CommandCategoryName の値を設定します。
		/// </summary>
		/// <param name="target">プロパティ値を設定するコンポーネントを扱った参照。</param>
		/// <param name="value">設定するコンポーネントが編集を要求するコマンドグループ。</param>
		[UIPermissionControllerPropertyCategory("Permission Control")]
		public void SetCommandCategoryName(object target, string value)
		{
			if (_commandCategoryNamePropTable.ContainsKey(target))
			{
				_commandCategoryNamePropTable[target] = value;
			}
			else {
				_commandCategoryNamePropTable.Add(target, value);
			}
			changeUICondition(target);
		}
		#endregion

		/// <summary>
		/// プロパティIsManageTargetに対する処理
		/// </summary>
		/// <param name="extendee">表示状態を変更する対象のオブジェクト。</param>
		private void changeUICondition(object extendee)
		{
			// デザインモードの場合は再設定しない
			if (this.Site != null && this.Site.DesignMode == true)
			{
				// In the designer, controls keep their designed visibility; without this check
				// they could be hidden there whenever no user is logged on.
				return;
			}
			string commandCategoryName = GetCommandCategoryName(extendee);


			// Objects without a group name, or without the Visible property, are skipped quietly.
			if (GetIsManageTarget(extendee) && !string.IsNullOrEmpty(commandCategoryName))
			{
				PropertyInfo visibleProp = extendee.GetType().GetProperty("Visible", typeof(bool));
				if (visibleProp != null)
				{
					// With no user loaded this is false, so every managed target with a group name
					// is hidden, for example when UnloadUserInfo raises UserInfoUnloaded and
					// Refresh runs.
					bool newVisibleValue = PermissionController.Instance.QueryCommandCategory(commandCategoryName);
					visibleProp.SetValue(extendee, newVisibleValue, null);
				}
			}
		}

		/// <summary>
		/// 権限情報がロードされたときの処理
		/// </summary>
		private void PermissionControllerInstance_UserInfoLoaded(object sender, EventArgs e)
		{
			this.Refresh();
		}

		/// <summary>
		/// 権限情報がアンロードされたときの処理
		/// </summary>
		private void PermissionControllerInstance_UserInfoUnloaded(object sender, EventArgs e)
		{
			this.Refresh();
		}

		#region 標準コンポーネントの処理
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// 標準的なコンストラクタ。特に処理しなくてもとりあえず動作するようにしている。
		/// </summary>
		public UIPermissionController()
		{
			InitializeComponent();
			// The singleton keeps a reference to this component through these handlers until
			// Dispose removes them.
			PermissionController.Instance.UserInfoLoaded += new EventHandler(PermissionControllerInstance_UserInfoLoaded);
			PermissionController.Instance.UserInfoUnloaded += new EventHandler(PermissionControllerInstance_UserInfoUnloaded);
		}

		/// <summary>
		/// 標準的なコンストラクタ。特に処理しなくてもとりあえず動作するようにしている。
		/// </summary>
		public UIPermissionController(IContainer container)
		{
			// Registering with the container lets the container dispose this component, which also
			// unsubscribes the handlers.
			container.Add(this);

			InitializeComponent();
			PermissionController.Instance.UserInfoLoaded += new EventHandler(PermissionControllerInstance_UserInfoLoaded);
			PermissionController.Instance.UserInfoUnloaded += new EventHandler(PermissionControllerInstance_UserInfoUnloaded);
		}

		/// <summary>
		/// 使用されているリソースに後始末を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			// 一回処理が始まった場合の例外措置
			PermissionController.Instance.UserInfoUnloaded -= new EventHandler(PermissionControllerInstance_UserInfoUnloaded);
			// A new delegate for the same method and instance compares equal to the one added, so
			// the removal works. It runs on every Dispose call, whether disposing is true or
			// false.
			PermissionController.Instance.UserInfoLoaded -= new EventHandler(PermissionControllerInstance_UserInfoLoaded);


			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}

	/// <summary>
	/// プロパティグリッドで使用される、カテゴリの日本語出力用の機能を提供します。
	/// </summary>
	internal sealed class UIPermissionControllerPropertyCategoryAttribute : CategoryAttribute
	{
		/// <summary>
		/// This table maps the English category key used on the accessor methods to the text shown
		/// in the property grid.
		/// </summary>
		private Dictionary<string, string> categoryNameTable;

		public UIPermissionControllerPropertyCategoryAttribute(string category)
			: base(category)
		{
			categoryNameTable = new Dictionary<string, string>();
			categoryNameTable.Add("Permission Control", "権限制御");
		}

		/// <summary>
		/// CategoryAttribute calls this to turn the category key into display text.
		/// </summary>
		protected override string GetLocalizedString(string value)
		{
			if (categoryNameTable.ContainsKey(value))
			{
				return categoryNameTable[value];
			}
			else
			{
				// Keys not in the table fall back to the base CategoryAttribute lookup.
				return base.GetLocalizedString(value);
			}
		}
	}
}
