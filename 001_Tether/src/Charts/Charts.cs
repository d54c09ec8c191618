/*
 * Shows one level of a chart tree as a grid of round tiles. The parent ID comes from the launching
 * Intent, with 0 meaning the top level, and FillGrid fetches that level through
 * DataLogic.GetCharts and binds it to the nested ChartsSource adapter. A tap opens another Charts
 * for the item's children or the Player for its songs. Subscribers can open any item, while other
 * users can only open items flagged ShowForUnsubscribe and get the upgrade dialog, which leads to
 * Billing, for the rest. Ads load only for users without a subscription.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net.Http;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using me.lanrovia.tether.FlyoutMenu;
using System.Net.Http;
using System.ComponentModel;
using System.Collections.Generic;
using Tether;
using me.lanrovia.tether.Billing;
using UniversalImageLoader.Core;
using UniversalImageLoader.Utils;
using UniversalImageLoader.Core.Assist;
using UniversalImageLoader.Core.Display;
using UniversalImageLoader.Core.Download;
using UniversalImageLoader.Core.Listener;
using UniversalImageLoader.Core.Process;
using UniversalImageLoader.Core.Decode;
using UniversalImageLoader.Cache.Disc.Naming;
using UniversalImageLoader.Cache.Memory.Impl;
using UniversalImageLoader.Cache.Disc.Impl;
using Newtonsoft.Json;
using me.lanrovia.tether.Home;
namespace me.lanrovia.tether.Charts
{
	[Activity(Label = "Charts")]
	class Charts : Activity
	{
		/// <summary>
		/// Its adapter is set only when FillGrid gets a non-empty list; until then a tap's adapter
		/// cast throws and is caught in the click handler.
		/// </summary>
		GridView gridArchiveItems;
		/// <summary>
		/// Built once by InitUnSubscribeDialog in OnCreate and reused on every tap of a locked
		/// item.
		/// </summary>
		Dialog dialogUnSubscripe;
		ImageLoader imageLoader;
		DisplayImageOptions options;
		List<TetherWebAPI_ChartGetList_Result> ChartList;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			try 
			{
				this.ActionBar.SetDisplayShowHomeEnabled(false); this.ActionBar.SetDisplayShowTitleEnabled(false);
				this.ActionBar.SetCustomView (Resource.Layout.header_Layout); this.ActionBar.SetDisplayShowCustomEnabled(true);

				TextView txtHeaderText = this.ActionBar.CustomView.FindViewById<TextView>(Resource.Id.tvHeader);
				txtHeaderText.Text = "Charts";

				ImageButton btnBack = this.ActionBar.CustomView.FindViewById<ImageButton> (Resource.Id.btnBack);
				btnBack.Click += (s, e) => 
				{
					this.Finish();
				};
				ImageButton btnHome = this.ActionBar.CustomView.FindViewById<ImageButton> (Resource.Id.btnHome);
				btnHome.Click += (s, e) => 
				{
					// Home is started on top of this activity, which is not finished.
					Intent home = new Intent (this.ApplicationContext, typeof(Home.Home));
					this.StartActivity (home);
				};

				SetContentView (Resource.Layout.Charts);
				RequestedOrientation = ScreenOrientation.Portrait;
				FlyOutContainer root = FindViewById<FlyOutContainer> (Resource.Id.flyFlyoutMenuContainerCharts);
				ManageFlyoutMenu menu = new ManageFlyoutMenu (this, root);

				TextView txtPageTitle = FindViewById<TextView> (Resource.Id.txtHomeArchiveHeader);
				TextView tvTitle = FindViewById<TextView> (Resource.Id.tvTitle);
				ImageView chartImageView = FindViewById<ImageView> (Resource.Id.imgChart);
				// The dialog is built before the grid is filled, so it already exists when the
				// first tap arrives.
				InitUnSubscribeDialog ();

				// GetIntExtra falls back to 0 when the extra is absent, so the nullable value is
				// never null here, and a launch without ParentID shows the top level.
				int? iParentID = Intent.GetIntExtra("ParentID", 0);
				string sChartDisplayName = Intent.GetStringExtra ("ChartDisplayName");
				string sChartLogo = Intent.GetStringExtra ("ChartLogo");
				gridArchiveItems = (GridView) FindViewById (Resource.Id.gvChartItems);

				// For the top level the parent is passed as null. A child level also swaps the
				// text title for the parent's logo and shows the parent's display name in the page
				// header.
				if (iParentID == 0) 
				{
					FillGrid (null);
				} 
				else 
				{
					FillGrid (iParentID);
					tvTitle.Visibility = ViewStates.Invisible;
					chartImageView.Visibility = ViewStates.Visible;
					txtPageTitle.Text = sChartDisplayName;

					imageLoader = ImageLoader.Instance;
					// Placeholder while loading, memory and disk caching, and a rounding radius of
					// 0, so the logo keeps square corners.
					options = new DisplayImageOptions.Builder ()
						.ShowImageOnLoading (Resource.Drawable.default_picture)
						.CacheInMemory (true)
						.CacheOnDisk (true)
						.Displayer (new RoundedBitmapDisplayer (0))
						.Build ();

					// Only the first two-argument callback does anything: it puts the placeholder
					// back on the logo view.
					imageLoader.DisplayImage (sChartLogo, chartImageView, options, new ImageLoadingListener (
						(string imageUri, View view, Bitmap loadedImage) => 
						{}, 
						(string imageUri, View view) => 
						{
							chartImageView.SetImageResource (Resource.Drawable.default_picture);
						}, 
						(string imageUri, View view, FailReason failReason) => 
						{}, 
						(string imageUri, View view) => {}), new ImageLoadingProgressListener (
							(string imageUri, View view, int current, int total) => 
							{}));
				}

				gridArchiveItems.ItemClick+= GridArchiveItems_ItemClick;

				// Non-subscribers get an ad request. For subscribers the ad container is given a
				// 0×0 size at the bottom so it takes no space.
				if(!clsUserMetaData.IsSubscriped)
				{
					AdView mAdView = (AdView) FindViewById (Resource.Id.adView1);
					AdRequest adRequest = new AdRequest.Builder ().Build ();
					mAdView.LoadAd (adRequest);
				}
				else
				{
					RelativeLayout.LayoutParams lp = new RelativeLayout.LayoutParams(0, 0);
					lp.AddRule (LayoutRules.AlignParentBottom);
					LinearLayout mAdView1 = FindViewById<LinearLayout> (Resource.Id.linAd);
					mAdView1.LayoutParameters = lp;
				}


			} 
			catch(Exception ex) 
			{
				Xamarin.Insights.Report (ex);
				DataLogic.InsertError ("Charts", "OnCreate", ex.Message + "---" + ex.InnerException);
			}
		}

		private void GridArchiveItems_ItemClick (object sender, AdapterView.ItemClickEventArgs e)
		{
			try 
			{
				// GetItemAtPosition returns null for a bad index, and the property reads below
				// then throw into the catch.
				TetherWebAPI_ChartGetList_Result item = ((ChartsSource)gridArchiveItems.Adapter).GetItemAtPosition (e.Position);

				// Subscribers can open every item. Others can open only items with
				// ShowForUnsubscribe set. Both branches build the same intents.
				if (clsUserMetaData.IsSubscriped == true)
				{
					if(item.ChartRouter_containsongs == false)
					{
					// An item without songs opens this same activity one level down. The extras
					// match the keys OnCreate reads.
					Intent chartsItem = new Intent(this, typeof(Charts));
					chartsItem.PutExtra ("ParentID", item.ChartRouter_ID);
					chartsItem.PutExtra ("ChartDisplayName", item.ChartRouter_DisplayName);
					chartsItem.PutExtra ("ChartLogo", item.ChartRouter_ImageURL);
					StartActivity(chartsItem);
					}
					else 
					if(item.ChartRouter_containsongs == true)
					{

						// An item with songs goes to the Player with Type "Charts", the chart ID
						// and the table name it reports.
						Intent playerIntent = new Intent (this, typeof(Player));
						playerIntent.PutExtra ("Type", "Charts");
						playerIntent.PutExtra ("ChartLogo", item.ChartRouter_ImageURL);
						playerIntent.PutExtra ("ChartID", item.ChartRouter_ID);
						playerIntent.PutExtra ("TableName", item.ChartRouter_table);
						playerIntent.PutExtra ("DisplayName", item.ChartRouter_DisplayName);
						StartActivity (playerIntent);
					}
				}
				else if (item.ChartRouter_ShowForUnsubscribe == true)
				{
					if(item.ChartRouter_containsongs == false)
					{
						Intent chartsItem = new Intent(this, typeof(Charts));
						chartsItem.PutExtra ("ParentID", item.ChartRouter_ID);
						chartsItem.PutExtra ("ChartLogo", item.ChartRouter_ImageURL);
						chartsItem.PutExtra ("ChartDisplayName", item.ChartRouter_DisplayName);

						StartActivity(chartsItem);
					}
					else 
					if(item.ChartRouter_containsongs == true)
					{

						Intent playerIntent = new Intent (this, typeof(Player));
						playerIntent.PutExtra ("Type", "Charts");
						playerIntent.PutExtra ("ChartLogo", item.ChartRouter_ImageURL);
						playerIntent.PutExtra ("ChartID", item.ChartRouter_ID);
						playerIntent.PutExtra ("TableName", item.ChartRouter_table);
						playerIntent.PutExtra ("DisplayName", item.ChartRouter_DisplayName);
						StartActivity (playerIntent);
					}
				}
				else
					dialogUnSubscripe.Show();
			} 
			catch(Exception ex) 
			{
				Xamarin.Insights.Report (ex);
				DataLogic.InsertError ("Charts", "GridArchiveItems_ItemClick", ex.Message + "---" + ex.InnerException);
			}
		}

		/// <summary>
		/// Loads the children of parentID, or the top level for null, synchronously. Status codes
		/// other than those listed show nothing. A null response throws on StatusCode and is
		/// logged. An empty or null list leaves the grid without a new adapter.
		/// </summary>
		public void FillGrid(int? parentID)
		{
			try 
			{
				// The list is reset first, so a failed request does not leave an earlier list in
				// the field.
				ChartList = new List<TetherWebAPI_ChartGetList_Result> ();
				HttpResponseMessage response = DataLogic.GetCharts (parentID);
				switch (response.StatusCode) {
				case System.Net.HttpStatusCode.Unauthorized:
					clsStaticFunctions.DisplayAlertDialog (this, "Something isn't right !! Please login again.");
					break;
				case System.Net.HttpStatusCode.OK:
					// The body is read by blocking on the task's Result.
					string sResult = response.Content.ReadAsStringAsync ().Result;
					ChartList = JsonConvert.DeserializeObject<List<TetherWebAPI_ChartGetList_Result>> (sResult);

					if (ChartList != null && ChartList.Count > 0) {
						gridArchiveItems.Adapter = new ChartsSource (this, ChartList);
					}

					break;

				case System.Net.HttpStatusCode.NotFound:
					clsStaticFunctions.DisplayAlertDialog (this, "Sorry!! Something went wrong!! Please try again later.");
					break;

				case System.Net.HttpStatusCode.InternalServerError:
					clsStaticFunctions.DisplayAlertDialog (this, "Sorry!! Something went wrong!! Please try again later.");
					break;

				case System.Net.HttpStatusCode.UpgradeRequired:
					clsStaticFunctions.DisplayAlertDialog (this, "Please update your application to most recent version.");
					break;
				}
				// Disposed only after the body has been read; an exception above skips this line.
				response.Dispose ();
			} 
			catch(Exception ex) 
			{
				Xamarin.Insights.Report (ex);
				DataLogic.InsertError ("Charts", "FillGrid", ex.Message + "---" + ex.InnerException);
			}
		}
		//-----------------------------------------------------------
		void InitUnSubscribeDialog()
		{
			try 
			{
				DisplayMetrics outMetrics = Resources.DisplayMetrics;
				int width = outMetrics.WidthPixels;
				LayoutInflater inflater = (LayoutInflater)GetSystemService(LayoutInflaterService);
				View layout = inflater.Inflate(Resource.Layout.custom_dialog_UnSubscribeLayout, null);
				dialogUnSubscripe = new Dialog(this, Resource.Style.FullHeightDialog);
				dialogUnSubscripe.SetContentView(layout);
				dialogUnSubscripe.SetCanceledOnTouchOutside(true);    
				// Window attributes are set after the content view, so the height wraps the
				// inflated layout.
				dialogUnSubscripe.Window.Attributes.Height = ViewGroup.LayoutParams.WrapContent;
				dialogUnSubscripe.Window.Attributes.Width = (int) (width * 0.9);

				TextView txtYesUnSubscribe = layout.FindViewById<TextView> (Resource.Id.txtYesUnSubscribe);
				txtYesUnSubscribe.Click+= (s, e) => 
				{
					Intent Billing = new Intent(this, typeof(Billing.Billing));
					Billing.PutExtra("Type", "FirstBillingTetherSub");
					StartActivityForResult(Billing, 5);
					dialogUnSubscripe.Dismiss();
				};
				TextView txtUnSubscribe = layout.FindViewById<TextView> (Resource.Id.txtNoUnSubscribe);
				txtUnSubscribe.Click+= (s, e) => 
				{
					dialogUnSubscripe.Dismiss();
				};

				TextView txtBeginTrialText1 = layout.FindViewById<TextView> (Resource.Id.tvBeginTrialText1);
				TextView txtBeginTrialText2 = layout.FindViewById<TextView> (Resource.Id.tvBeginTrialText2);
				// The wording depends on the stored status string. For "3", "10" or "20" the
				// dialog asks for email verification, hides Yes and relabels No as OK. For "2" it
				// asks to upgrade. Any other status keeps the layout's own text.
				if(clsUserMetaData.IsSubscriped == false)
				{
					if(clsStaticFunctions.UserSubscriptionStatus == "3" || clsStaticFunctions.UserSubscriptionStatus == "10" || clsStaticFunctions.UserSubscriptionStatus == "20")
					{
					txtBeginTrialText1.Text = "PLEASE VERIFY YOUR EMAIL TO";
					txtBeginTrialText2.Text = "BEGIN 60 DAY FREE TRIAL. \r\n";
					txtYesUnSubscribe.Visibility = ViewStates.Invisible;
					txtUnSubscribe.Text = "OK";
					}
					else if(clsStaticFunctions.UserSubscriptionStatus == "2")
					{
						txtBeginTrialText1.Text = "PLEASE UPGRADE TO PREMIUM VERSION NOW.\r\n";
						txtBeginTrialText2.Text = "";
					}
				}
			} 
			catch(Exception ex) 
			{
				Xamarin.Insights.Report (ex);
				DataLogic.InsertError ("Charts", "InitUnSubscribeDialog", ex.Message + "---" + ex.InnerException);
			}
		}

		protected override void OnDestroy ()
		{
			try 
			{
				base.OnDestroy ();
				this.Finish ();
				GC.Collect ();
			} 
			catch(Exception ex) 
			{
				Xamarin.Insights.Report (ex);
				DataLogic.InsertError ("Charts", "OnDestroy", ex.Message + "---" + ex.InnerException);
			}
		}
		//------------------------------------------------------------
		public class ChartsSource : BaseAdapter<TetherWebAPI_ChartGetList_Result> 
		{
			/// <summary>
			/// The owning activity, used for display metrics and for the inflater.
			/// </summary>
			Charts main;
			List<TetherWebAPI_ChartGetList_Result> lst;
			int iItemSize;
			int ScreenWidth;
			/// <summary>
			/// Screen width in density-independent units, minus 24 of them.
			/// </summary>
			float ScreenWidthByDB;
			ImageLoader imageLoader;
			DisplayImageOptions options;
			FrameLayout.LayoutParams fl;
			AbsListView.LayoutParams abl;

			GradientDrawable style;
			ClipDrawable drawable;

			/// <summary>
			/// Built tile views keyed by ChartRouter_ID. GetView returns a stored view in place of
			/// convertView, so each chart is inflated once per adapter. A second item with an ID
			/// already stored gets the first item's view.
			/// </summary>
			Dictionary<int, View> dicCharts;

			public ChartsSource (Charts main, List<TetherWebAPI_ChartGetList_Result> lstCharts) 
			{
				try 
				{
					this.main = main;
					DisplayMetrics outMetrics = main.Resources.DisplayMetrics;
					ScreenWidth = outMetrics.WidthPixels;
					// Worked through: 1080 px at density 3 gives 360, minus 24 is 336, and 336 × 3
					// / 2 makes each tile 504 px square, which is half the width left after the
					// margin.
					ScreenWidthByDB = ScreenWidth / clsStaticFunctions.fWindowDensity ;
					ScreenWidthByDB -= 24;
					iItemSize =(int) (ScreenWidthByDB * clsStaticFunctions.fWindowDensity / 2) ;

					lst = lstCharts;
					imageLoader = ImageLoader.Instance;
					// A radius of half the square tile size makes each image a circle. Images are
					// cached on disk only.
					options = new DisplayImageOptions.Builder ()
						.ShowImageOnLoading (Resource.Drawable.default_picture)
						.CacheOnDisk (true)
						.Displayer (new RoundedBitmapDisplayer (iItemSize/2))
						.Build ();

					// A square of tile size, centered horizontally, shared by every tile's inner
					// layout.
					fl = new FrameLayout.LayoutParams (iItemSize, iItemSize);
					fl.Gravity = GravityFlags.CenterHorizontal;

					abl = new AbsListView.LayoutParams (iItemSize, iItemSize);

					// A circle behind each tile, black at alpha 80 of 255.
					style = new GradientDrawable();
					style.SetCornerRadius(iItemSize/2);
					style.SetColor(Color.Argb(80, 0, 0, 0));

					dicCharts = new Dictionary<int, View> ();
				} 
				catch (Exception ex) 
				{
					Xamarin.Insights.Report (ex);
					DataLogic.InsertError ("ChartsSource", "ChartsSource Const.", ex.Message + "---" + ex.InnerException);
				}
			}

			public override int Count 
			{
				get { return  lst.Count; }
			}

			/// <summary>
			/// Indexes the list directly, so a bad position throws here.
			/// </summary>
			public override TetherWebAPI_ChartGetList_Result this [int position]
			{
				get { return lst[position]; }
			}
			/// <summary>
			/// The position itself serves as the ID, so IDs follow list order.
			/// </summary>
			public override long GetItemId (int position)
			{
				return position;
			}

			/// <summary>
			/// Returns null instead of throwing when the position is out of range.
			/// </summary>
			public TetherWebAPI_ChartGetList_Result GetItemAtPosition (int position)
			{
				try 
				{
					return lst [position];
				} 
				catch (Exception ex) 
				{
					Xamarin.Insights.Report (ex);
					DataLogic.InsertError ("ChartsSource", "GetItemAtPosition", ex.Message + "---" + ex.InnerException);
					return null;
				}
			}


			/// <summary>
			/// Returns the stored view for the chart if there is one. Otherwise it inflates and
			/// sizes a new tile, fills its text, greys it if locked, starts the image load and
			/// stores the view. It returns null if anything throws.
			/// </summary>
			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				try 
				{
					TetherWebAPI_ChartGetList_Result item = lst [position];
					View view = convertView;

					if (dicCharts.ContainsKey (item.ChartRouter_ID)) 
					{
						view = dicCharts [item.ChartRouter_ID];
					} 
					else 
					{
					TextView txtArticleItem;
					TextView txtRecordCount;
					ImageView imgArticleItem;
					RelativeLayout relativeLayout;

					LayoutInflater inflater = LayoutInflater.From(main);

					view = inflater.Inflate (Resource.Layout.ChartItemLayout, null, false);

					FrameLayout frameLayout = view.FindViewById<FrameLayout> (Resource.Id.frmReported);
					frameLayout.LayoutParameters = new AbsListView.LayoutParams (iItemSize, iItemSize);
					frameLayout.Background = style;

					relativeLayout = view.FindViewById<RelativeLayout> (Resource.Id.rlStyle);
					relativeLayout.LayoutParameters = fl;

					// The field is overwritten for each new tile. Level 2800 of the ClipDrawable
					// range 0 to 10000 shows 28% of the background.
					drawable = (ClipDrawable) relativeLayout.Background;
					drawable.SetLevel (2800);

					txtArticleItem = view.FindViewById<TextView> (Resource.Id.tvChartItemTitle);
					txtRecordCount = view.FindViewById<TextView> (Resource.Id.tvChartItemTitleRecordCount);
					imgArticleItem = view.FindViewById<ImageView> (Resource.Id.imgChartItemTitle);

					txtArticleItem.Text = item.ChartRouter_DisplayName;
					// The count is always suffixed with "song", so 5 items reads "5 song".
					txtRecordCount.Text = item.ChartRouter_NumberOFItems + " song";

					var progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBarChart);

					// Removing the image from the disk cache first means each newly built tile
					// downloads its image again, even though the options turn on disk caching.
					DiskCacheUtils.RemoveFromCache(item.ChartRouter_ImageURL, imageLoader.DiskCache);

					// Charts that hold songs hide the count line.
					if (item.ChartRouter_containsongs == true) 
					{
						txtRecordCount.Visibility = ViewStates.Invisible;
					}

					// Items closed to non-subscribers are drawn in grey.
					if (clsUserMetaData.IsSubscriped == false) 
					{
						if (item.ChartRouter_ShowForUnsubscribe == false) 
						{
							GrayStyle (imgArticleItem);
						}
					}

						{
							// The progress bar is shown at 0 by the first two-argument callback.
							// It is updated by the progress listener and hidden again on both
							// completion and failure.
							imageLoader.DisplayImage (item.ChartRouter_ImageURL, imgArticleItem, options, new ImageLoadingListener (
								(string imageUri, View viewImg, Bitmap loadedImage) => 
								{
									progressBar.Visibility= ViewStates.Gone;
								}, 
								(string imageUri, View viewImg) => 
								{
									progressBar.Progress = 0;
									progressBar.Visibility = ViewStates.Visible;
								}, 
								(string imageUri, View viewImg, FailReason failReason) => 
								{
									progressBar.Visibility= ViewStates.Gone;
								}, 
								(string imageUri, View viewImg) => 
								{
								}), new ImageLoadingProgressListener (
									(string imageUri, View viewImg, int current, int total) => 
									{
										// Converts bytes into a percentage: 30000 of 120000 rounds
										// to 25.
										progressBar.Progress = (int) Math.Round(100.0f * current / total);
									}));
						}

						// Safe to Add here because the ContainsKey check above excluded this ID.
						dicCharts.Add (item.ChartRouter_ID, view);
					}
					return view;
				} 
				catch (Exception ex) 
				{
					Xamarin.Insights.Report (ex);
					DataLogic.InsertError ("ChartsSource", "GetView", ex.Message + "---" + ex.InnerException);
					return null;
				}
			}

			/// <summary>
			/// A saturation of 0 in the colour matrix removes all colour, leaving a greyscale
			/// filter on the image.
			/// </summary>
			public static void GrayStyle (ImageView img)
			{
				try 
				{
					ColorMatrix cm = new ColorMatrix();
					cm.SetSaturation(0);
					ColorMatrixColorFilter filter = new ColorMatrixColorFilter(cm);
					img.SetColorFilter(filter);
				} 
				catch (Exception ex) 
				{
					Xamarin.Insights.Report (ex);
					DataLogic.InsertError ("ChartsSource", "GrayStyle", ex.Message + "---" + ex.InnerException);
				}
			}
		}
	}
}
