/*
 * Builds a search-results list for iTunes results, with an adapter that draws each result as a row
 * with name, cover and a menu button. `init` only inflates the layout and finds the list. Rows are
 * filled once an `iTunesSearchSource` is assigned to `lstiTunesSearch`. Tapping a row shows the
 * result's track URL in a toast, and the menu button opens the playlist menu. Row handlers recover
 * the item by parsing the position stored in the view's `Tag`. Each method catches and logs its
 * own exceptions to Xamarin Insights and `DataLogic.InsertError`.
 */
using System;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using System.Collections.Generic;
using MetadataIntegrity;
using Android.Support.V4.View;
using Android.Widget;
using UniversalImageLoader.Core;
using UniversalImageLoader.Core.Display;
using UniversalImageLoader.Core.Listener;
using UniversalImageLoader.Core.Assist;
using Android.Support.V4.App;
using Android.Content;
using Android.Content.PM;
using Tether;
using me.lanrovia.tether.DB.Tables;
using Java.Util;
using Newtonsoft.Json;

namespace me.lanrovia.tether.Home
{
	class vwiTunesSearch : View
	{
		Context context;
		public View view;
		public ListView lstiTunesSearch;

		/// <summary>
		/// Runtime wrapping constructor; runs `init` without setting `context`.
		/// </summary>
		protected vwiTunesSearch (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
			init();
		}

		public vwiTunesSearch(Context context) : this (context, null)
		{
			this.context = context;
		}

		public vwiTunesSearch(Context context, IAttributeSet attrs) : this (context, attrs, 0)
		{
			this.context = context;
		}

		public vwiTunesSearch(Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			this.context = context;
			init();
		}
			
		/// <summary>
		/// The layout is inflated with the application context and kept in the public `view` field
		/// rather than added as a child.
		/// </summary>
		private void init()
		{
			try {
				view = LayoutInflater.From (clsStaticFunctions.sliding.ApplicationContext).Inflate (Resource.Layout.iTunes_search_main, null, false);
				lstiTunesSearch = (ListView)view.FindViewById (Resource.Id.lstiTunesSearch);
			} catch (Exception ex) {
				Xamarin.Insights.Report (ex);
				DataLogic.InsertError ("vwiTunesSearch", "init", ex.Message + "---" + ex.InnerException);
			}
		}

		/// <summary>
		/// Wraps the given result list by reference; `setGridData` redraws it after the caller
		/// changes it.
		/// </summary>
		public class iTunesSearchSource : BaseAdapter<iTunesSearchResult>
		{
			Context _context;
			vwiTunesSearch main;
			List<iTunesSearchResult> lstiTunesSearch = new List<iTunesSearchResult>();
			Dictionary<int, Bitmap> searchDic;
			UniversalImageLoader.Core.ImageLoader imageLoader;
			DisplayImageOptions options;


			public iTunesSearchSource (vwiTunesSearch main, Context context, List<iTunesSearchResult> SearchItems)
			{
				try {
					this.main = main;
					_context = context;
					lstiTunesSearch = SearchItems;
					searchDic = new Dictionary<int, Bitmap>();

					imageLoader = UniversalImageLoader.Core.ImageLoader.Instance;
					// Images are cached in memory and on disk and drawn with 20-pixel rounded
					// corners.
					options = new DisplayImageOptions.Builder ().CacheInMemory (true).CacheOnDisk (true).Displayer (new RoundedBitmapDisplayer (20)).Build ();
					
				} catch (Exception e) {
					Xamarin.Insights.Report (e);
					DataLogic.InsertError ("iTunesSearchSource", "iTunesSearchSource Const.", e.Message + "---" + e.InnerException);
				}
			}

			public override iTunesSearchResult this[int position] {
				get { return lstiTunesSearch[position]; }
			}

			public override int Count {
				get { return lstiTunesSearch.Count; }
			}

			public iTunesSearchResult GetItemAtPosition (int position)
			{
				return lstiTunesSearch [position];
			}

			public override long GetItemId (int position)
			{
				return position;
			}

			public void setGridData ()
			{
				try {
					NotifyDataSetChanged ();
				} catch (Exception e) {
					Xamarin.Insights.Report (e);
					DataLogic.InsertError ("iTunesSearchSource", "setGridData", e.Message + "---" + e.InnerException);
				}
			}

			/// <summary>
			/// Recycled rows are rebound field by field, and click handlers are detached before
			/// being attached again.
			/// </summary>
			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				try {
					View view = convertView;

					if (convertView == null) {
						view = LayoutInflater.From (_context).Inflate (Resource.Layout.empty_soundcloud_search_list_item, null, false);
					}

					iTunesSearchResult item = lstiTunesSearch [position];

					ImageButton btnMenu = view.FindViewById<ImageButton> (Resource.Id.btnMenu);
					// Removing the handler first keeps a recycled button at one subscription.
					// Without it, each rebind would add another handler and one tap would open
					// several menus.
					btnMenu.Click -= BtnPlaylistMenu_Click;
					btnMenu.Click +=new EventHandler (BtnPlaylistMenu_Click);
					TextView txtFileName = view.FindViewById<TextView> (Resource.Id.txtSongName);
					txtFileName.Text = item.Name;

					TextView txtFileLenght = view.FindViewById<TextView> (Resource.Id.txtSongDesc);
					// The subtitle shows the shared search text, so every row displays the same
					// value.
					txtFileLenght.Text = clsStaticFunctions.strSearch;

					ImageView imgPlayListItemCover = view.FindViewById<ImageView> (Resource.Id.imgPlayListItemCover);
					// Only one callback has a body, setting the launcher drawable on the cover;
					// the rest are empty.
					imageLoader.DisplayImage (item.Image, imgPlayListItemCover, options, new ImageLoadingListener (
						(string imageUri, View _view, Bitmap loadedImage) => {
						}, 
						(string imageUri, View _view) => {
							imgPlayListItemCover.SetImageResource (Resource.Drawable.ic_launcher_tether);
						}, 
						(string imageUri, View _view, FailReason failReason) => {
						}, 
						(string imageUri, View _view) => {
						}), new ImageLoadingProgressListener ((string imageUri, View _view, int current, int total) => {
						}));

					// The position is stored in both tags because the shared handlers receive only
					// the sender view. A row at position 4 is later read back as `int.Parse("4")`.
					btnMenu.Tag = position;
					view.Tag = position;
					view.Click -= Vw_Click;
					view.Click += Vw_Click;

					return view;
				} catch (Exception e) {
					Xamarin.Insights.Report (e);
					DataLogic.InsertError ("iTunesSearchSource", "GetView", e.Message + "---" + e.InnerException);
					// Returns null for the row when binding throws.
					return null;
				}
					
			}

			/// <summary>
			/// Looks up the item from the button's `Tag` position and anchors the popup to that
			/// button.
			/// </summary>
			void BtnPlaylistMenu_Click (object sender, EventArgs e)
			{
				try {
					
					iTunesSearchResult item = GetItemAtPosition(int.Parse ((((View)sender).Tag).ToString ())); 
					PopupMenu popup = new PopupMenu(clsStaticFunctions.sliding, (ImageButton)sender);
					HandelPopupMenu(item, popup);
				} catch (Exception ex) {
					Xamarin.Insights.Report (ex);
					DataLogic.InsertError ("iTunesSearchSource", "btnMenu_Click", ex.Message + "---" + ex.InnerException);
				}
			}

			/// <summary>
			/// Only inflates the playlist menu resource into the popup and shows it.
			/// </summary>
			void HandelPopupMenu (iTunesSearchResult item, PopupMenu popup)
			{
				try {	
					popup.MenuInflater.Inflate (Resource.Layout.add_to_playlist, popup.Menu);
					popup.Show ();
				} catch (Exception e) {
					Xamarin.Insights.Report (e);
					DataLogic.InsertError ("iTunesSearchSource", "HandelPopupMenu", e.Message + "---" + e.InnerException);
				}
			}

			/// <summary>
			/// Resolves the tapped row's item from its `Tag` and shows its `TrackURL` as a short
			/// toast.
			/// </summary>
			void Vw_Click(object sender, EventArgs e)
			{
				try {
					iTunesSearchResult item = GetItemAtPosition(int.Parse ((((View)sender).Tag).ToString ())); 
					Toast.MakeText (_context, item.TrackURL, ToastLength.Short).Show ();
				} catch (Exception ex) {
					Xamarin.Insights.Report (ex);
					DataLogic.InsertError ("iTunesSearchSource", "Vw_Click", ex.Message + "---" + ex.InnerException);
				}
			}
		}
	}
}
