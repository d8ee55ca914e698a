using System.Windows.Forms;

namespace TeltaTia
{
    /// <summary>
    /// A BindingSource over a BindingObservableList, typed to its items.
    /// </summary>
    public class BindingObservableListSource<T> : BindingSource
    {
        public new BindingObservableList<T> DataSource
        {
            get { return (BindingObservableList<T>)base.DataSource; }
            set { base.DataSource = value; }
        }

        public new T Current
        {
            get { return (T)base.Current; }
        }
    }
}
