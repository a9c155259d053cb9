/*
 * Shows a storage directory as a zoom UI page. It queries folders and files matching an extension
 * filter, builds Folders and Files groups from the result, and pushes the page. Folder buttons
 * open subpages. File buttons raise the caller's file handler with the file path in Tag. Optional
 * New... buttons pass the current directory in Tag.
 */
using System;
using MiveNix.Layout;
using System.Linq;
using System.IO;

namespace MiveNix.Storage
{
	public class FileBrowserUI
	{
		private ZoomUI _zoomUI;
		private IStorageManager _storage;
		private string _extensionFilter;
		private EventHandler _onFileSelected;
		private EventHandler _onNewFileSelected;
		private EventHandler _onNewFolderSelected;

		public FileBrowserUI(IStorageManager storage, ZoomUI zoomUI, string extensionFilter, EventHandler onFileSelected, EventHandler onNewFolderSelected, EventHandler onNewFileSelected)
		{
			_storage = storage;
			_zoomUI = zoomUI;
			_extensionFilter = extensionFilter;
			_onFileSelected = onFileSelected;
			_onNewFolderSelected = onNewFolderSelected;
			_onNewFileSelected = onNewFileSelected;
		}

		/// <summary>
		/// Pops the top page and rebuilds it for path, so the page being replaced must be the one
		/// on top.
		/// </summary>
		public void RefreshView(string path)
		{
			_zoomUI.PopPage();
			PushStorageViewPage(path);
		}

		public void PushStorageViewPage(string path)
		{

			// The page title is the last backslash segment: Saves\Slot1 gives Slot1, and a
			// trailing backslash gives an empty title.
			string name = path.Split('\\').Last();
			Page page = new Page(_zoomUI.ScreenLayer, name);

			_storage.QueryDirectory(path, _extensionFilter, (r)=>
        	{
				var result = r as StorageQueryDirectoryResult;
				bool isEmpty = true;

				// Folders
				if (result.Folders.Count() > 0 || _onNewFolderSelected != null)
				{
					// This group is built when there are folders or a new-folder handler, so it
					// may hold only the New... button.
					var subFolders = new Group(_zoomUI.ScreenLayer, _zoomUI.Font);
					subFolders.Text = "Folders";
					if (_onNewFolderSelected != null)
					{
						var newFolderButton = new ZoomUIButton(_zoomUI.ScreenLayer, "New...", _zoomUI.Font);
						newFolderButton.Tag = path;
						newFolderButton.Pressed += _onNewFolderSelected;
						subFolders.AddItem(newFolderButton);
					}

					foreach (var folder in result.Folders)
					{
						var folderName = folder.Split('\\').Last();

						var button = new SubPageButton(_zoomUI.ScreenLayer, folderName, _zoomUI.Font);
						button.Pressed += (o, e) =>
						{
							PushStorageViewPage(path + "\\" + folderName);
						};

						subFolders.AddItem(button);
					}
					
					isEmpty = false;
						

					page.AddGroup(subFolders);
				}

				if (result.Files.Count() > 0 || _onNewFileSelected != null)
				{
					var files = new Group(_zoomUI.ScreenLayer, _zoomUI.Font);
					files.Text = "Files";
					if (_onNewFileSelected != null)
					{
						var newFileButton = new ZoomUIButton(_zoomUI.ScreenLayer, "New...", _zoomUI.Font);
						newFileButton.Tag = path;
						newFileButton.Pressed += _onNewFileSelected;
						files.AddItem(newFileButton);
					}

					foreach (var file in result.Files)
					{
						var button = new ZoomUIButton(_zoomUI.ScreenLayer, Path.GetFileNameWithoutExtension(file), _zoomUI.Font);
						button.Pressed += _onFileSelected;
						button.Tag = file;
						files.AddItem(button);
					}
					
					isEmpty = false;
					
					page.AddGroup(files);
				}

				// The go-back group is added only when both groups were skipped, that is, no
				// folders, no files and neither New handler.
				if (isEmpty)
				{
					var empty = new Group(_zoomUI.ScreenLayer, _zoomUI.Font);
					empty.Text = "This folder is empty.";
					var button = new ZoomUIButton(_zoomUI.ScreenLayer, "Go back", _zoomUI.Font);
					button.Pressed += (s,e)=>_zoomUI.PopPage();
					empty.AddItem(button);

					page.AddGroup(empty);
				}
			});

			// The page is pushed here regardless of when the query callback fills in its groups.
			_zoomUI.PushPage(page);
		}
	}
}
