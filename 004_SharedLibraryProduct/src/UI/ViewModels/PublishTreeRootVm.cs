/*
 * Top node of the publish tree for one destination, whose children are loaded lazily from the
 * library client. A single null child stands in until LoadChildren builds the folder and file
 * nodes. ClearChildrenAndReset collapses the node and restores that placeholder, so a reload
 * starts from the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Interfaces;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels
{
	public class PublishTreeRootVm : PublishTreeItemVm
	{
		private readonly ILibraryClient _servicesProvider;
		private readonly IUiConfiguration _uiConfiguration;

		public PublishTreeRootVm(ILibraryClient servicesProvider, Destination destination, IUiConfiguration uiConfiguration)
			: base(destination, null)
		{
			_servicesProvider = servicesProvider;
			_uiConfiguration = uiConfiguration;

			// The null child is the same placeholder that ClearChildrenAndReset puts back.
			Children.Add(null);
		}

		public String DestinationName
		{
			get { return Destination.Name; }
		}

		public override void ClearChildrenAndReset()
		{
			IsSelected = false;
			IsExpanded = false;
			Children.Clear();
			Children.Add(null);
		}

		protected override void LoadChildren()
		{
			List<String> fileExtensions = _uiConfiguration.FileExtensionFilters;
			var childList = new List<PublishTreeItemVm>();
			PublishSummaries publishSummaries = _servicesProvider.ListPublishes(Destination);
			foreach (PublishSummary child in publishSummaries.Publishes)
			{
				if (child.PublishType == PublishType.Folder)
					childList.Add(new FolderPublishVm(_servicesProvider, Destination, child, this, _uiConfiguration));
				else
				{
					// A null or empty filter list keeps every file. Folders are never filtered.
					if (fileExtensions != null && fileExtensions.Count > 0)
					{
						// Each filter is a case-insensitive suffix match under the current UI
						// culture. For example, ".txt" matches "Notes.TXT".
						if(fileExtensions.Any(filter => child.FileName.EndsWith(filter, true, System.Globalization.CultureInfo.CurrentUICulture)))
							childList.Add(new FilePublishVm(_servicesProvider, Destination, child, this));
					}
					else
						childList.Add(new FilePublishVm(_servicesProvider, Destination, child, this));
				}
			}
			
			// Children are added in SortingName order, which puts folders first and then orders each
			// group by name.
			foreach(var child in childList.OrderBy(x => x.SortingName))
				Children.Add(child);
		}
	}
}
