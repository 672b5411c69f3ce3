/*
 * Base node for the publish tree. It tracks each node's destination, parent, depth, selection and
 * expansion. Children load lazily: a subclass seeds Children with a single null placeholder. The
 * first time IsExpanded becomes true, the placeholder is removed and the virtual LoadChildren
 * fills the collection. Expanding a node also expands its ancestors, so a revealed node is never
 * inside a collapsed parent.
 */
using System.Collections.ObjectModel;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels
{
    public class PublishTreeItemVm : ViewModelBase
    {
        /// <summary>
        /// Null marks an unloaded node; HasDummyChild tests for exactly this single null entry.
        /// </summary>
        protected const PublishTreeItemVm DummyChild = null;
        private readonly Destination _destination;
        private readonly PublishTreeItemVm _parent;
        private bool _isSelected;
        private bool _isExpanded;

        public PublishTreeItemVm(Destination destination, PublishTreeItemVm parentVm)
        {
            _destination = destination;
            _parent = parentVm;
            if (_parent != null)
            {
                // Roots sit at depth 0 and each level adds one, so a folder's child inside a root
                // folder has depth 2.
                Depth = _parent.Depth + 1;
            }
            else
            {
                Depth = 0;
            }
            SortingName = "";
            Children = new ObservableCollection<PublishTreeItemVm>();
        }

        public Destination Destination
        {
            get { return _destination; }
        }

        public PublishTreeItemVm Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// True only while Children holds exactly one null entry, i.e. before the first load.
        /// </summary>
        public bool HasDummyChild
        {
            get { return (Children.Count == 1 && Children[0] == null); }
        }

        public int Depth { get; private set; }

        /// <summary>
        /// One group name per tree level, for example "PublishGroup2" at depth 2.
        /// </summary>
        public string GroupName
        {
            get { return "PublishGroup" + Depth; }
        }

        public string SortingName { get; protected set; }

        public ObservableCollection<PublishTreeItemVm> Children { get; protected set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                {
                    return;
                }
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                {
                    return;
                }
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
                // Setting a parent's IsExpanded recurses upward until a root or an already
                // expanded ancestor is reached.
                if (_isExpanded && _parent != null)
                {
                    _parent.IsExpanded = true;
                }
                // Removing the placeholder before LoadChildren lets loaders append into an empty
                // collection; with no placeholder present, later expansions load nothing new.
                if (HasDummyChild)
                {
                    Children.Remove(DummyChild);
                    LoadChildren();
                }
            }
        }

        /// <summary>
        /// Default does nothing; FolderPublishVm overrides it to collapse and restore its
        /// placeholder.
        /// </summary>
        public virtual void ClearChildrenAndReset()
        {
        }

        protected virtual void LoadChildren()
        {
        }
    }
}
