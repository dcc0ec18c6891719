/*
 * Base for the managers of the main window's tabs, each tied to one tab by its enum index. A new
 * manager starts as needing a refresh, so the first Activated runs UpdateComponents. Invalidate
 * refreshes at once only when the managed tab is the one selected; otherwise the refresh waits for
 * the next activation.
 */
using NicoKaraMaker;

namespace Elvelio.NkmShared
{
    /// <summary>
    /// メインウィンドウの各タブを管理するクラスの基底クラス
    /// </summary>
    public class TabPageManager
    {
        /// <summary>メインウィンドウ </summary>
        public FormNicoKaraMaker MainForm { get; private set; }
        /// <summary>管理するタブ </summary>
        public TabPageManagerIndex TargetPageIndex { get; private set; }
        /// <summary>表示内容の更新が必要か </summary>
        public bool Invalidated { get; set; }

        public TabPageManager(FormNicoKaraMaker oMainForm, TabPageManagerIndex oTargetPageIndex)
        {
            this.MainForm = oMainForm;
            this.TargetPageIndex = oTargetPageIndex;
            this.Invalidated = true;
        }

        /// <summary>
        /// タブのコンポーネントを作成する（起動時に 1 回だけ呼ばれる）
        /// </summary>
        public virtual void CreateComponents()
        {
        }

        /// <summary>
        /// タブが選択された
        /// </summary>
        public virtual void Activated()
        {
            if (this.Invalidated)
            {
                UpdateComponents();
            }
        }

        /// <summary>
        /// タブの選択が外れた
        /// </summary>
        public virtual void Deactivated()
        {
        }

        /// <summary>
        /// タブの設定を確認する（問題があれば例外を投げる）
        /// </summary>
        public virtual void CheckProjectSettings()
        {
        }

        /// <summary>
        /// 表示内容を更新が必要な状態にする（表示中のタブならすぐに更新する）
        /// </summary>
        public void Invalidate()
        {
            this.Invalidated = true;
            // The enum value is compared as an int with the tab control's index, so each manager's
            // index must match its tab's position.
            if (this.MainForm.TabControlMain.SelectedIndex == (int)this.TargetPageIndex)
            {
                Activated();
            }
        }

        /// <summary>
        /// プロジェクトが変更されたかを設定する（未変更ならルビの変更も残っていない）
        /// </summary>
        public void SetDirty(bool oIsDirty)
        {
            this.MainForm.mIsDirty = oIsDirty;
            if (!oIsDirty)
            {
                // Clearing the dirty flag also clears the ruby flag, while marking dirty leaves it
                // unchanged.
                this.MainForm.SetRubyDirty(false);
            }
        }

        /// <summary>
        /// 表示内容を更新する
        /// </summary>
        protected virtual void UpdateComponents()
        {
            // Overrides that skip this base call must clear Invalidated themselves, or every
            // activation refreshes again.
            this.Invalidated = false;
        }
    }
}
