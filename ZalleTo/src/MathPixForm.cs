/*
 * Shows an image page with a crop tool, then either saves the chosen region or sends it to a
 * remote math-recognition service. The constructor stacks a frame holding the crop tool, an
 * instruction label, a submit button and a hidden spinner into one absolute layout. A button click
 * runs CropAndProcess, which takes the tool's crop rectangle (remapped to image pixels on iOS
 * only) and asks MathPixProcessor for the cropped bytes. In crop-only mode it saves them and
 * raises ImageCropped; otherwise UploadCrop posts them as base64 JSON and raises AsciiMathFound or
 * AsciiMathError. The Uploading flag is shared by the click handler and UploadCrop, so a second
 * click is ignored while a request is in flight.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Net;
using Xamarin.Forms;

namespace ZalleTo
{
	// =======================================================================
    public class MathPixForm : ContentView
    {
		public delegate void AsciiMathErrorEventHandler(); // define delegate for event
		/// <summary>
		/// The confidence passed here is the response's latex_confidence, not a score for the
		/// asciimath text itself.
		/// </summary>
		public delegate void AsciiMathFoundEventHandler(string asciiMath, decimal confidence); // define delegate for event
		public delegate void ImageCroppedEventHandler(); // define delegate for event
		// what other classes should listen for (similar to the Callback method)
		public event AsciiMathFoundEventHandler AsciiMathFound;
		public event AsciiMathErrorEventHandler AsciiMathError;
		public event ImageCroppedEventHandler ImageCropped;
		public bool IsAndroid { get; set; }
		public float PageWidthDp { get; set; }  // in display units, ie dp for Android
		public float PageHeightDp { get; set; } // in display units, ie dp for Android
		public float PageWidthPx { get; set; }  // in pixels
		public float PageHeightPx { get; set; } // in pixels
		public bool CropOnly { get; set; }
		public string ImageFilepath { get; set; }		
		public int ImageWidth { get; set; } // in original image's pixel width (non-display-units-height)
		public int ImageHeight { get; set; } // in original image's pixel height (non-display-units-height)
		// set in this constructor
		public bool NeedsRotate { get; set; }
		private bool Uploading { get; set; }

		private AbsoluteLayout MainLayout { get; set; }
		public MathPixTool Tool { get; set; }
		private Label InstructionLabel { get; set; }
		private IconButton Airplane { get; set; }
		private ActivityIndicator Spinner { get; set; }
		private Color darkGrey = Color.FromHex("444444");
		private Color lightGrey = Color.FromHex("F0F0F0");
		private Color syvilinBlue = Color.FromHex("738dc3");  // tertiary menu color
		private Color syvilinGreen = Color.FromHex("008000");
		private Color syvilinRed = Color.FromHex("B81717");
		
		// ========================================
        public MathPixForm(
			bool isAndroid, 
			float pageWidthDp, 
			float pageHeightDp, 
			float pageWidthPx, 
			float pageHeightPx, 
			string imageFilepath,
			int imageWidth, 
			int imageHeight,
			bool cropOnly) 
        {
			this.IsAndroid = isAndroid;
			this.PageWidthDp = pageWidthDp;
			this.PageHeightDp = pageHeightDp;
			this.PageWidthPx = pageWidthPx;
			this.PageHeightPx = pageHeightPx;
			this.CropOnly = cropOnly;
			this.ImageFilepath = imageFilepath;
			this.ImageWidth = imageWidth;
			this.ImageHeight = imageHeight;
			// A landscape image sets this flag; for example 4000 by 3000 pixels gives true, and a
			// square image gives false.
			this.NeedsRotate = this.ImageWidth > this.ImageHeight;
			this.Uploading = false;

			this.MainLayout = new AbsoluteLayout 
			{ 
				AutomationId = "MainLayout", 
				WidthRequest = this.PageWidthDp, 
				HeightRequest = this.PageHeightDp,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
			};

			this.AddMathPixTool();
			this.AddLabel();
			this.AddAirplaneButton();
			this.AddActivityIndicator();
			// The label is added right after the crop frame, so this moves it to the top of the
			// z-order, above the frame, button and spinner.
			this.MainLayout.RaiseChild (this.InstructionLabel);

			this.Content = this.MainLayout;
        }
			
		// ========================================
		private void AddMathPixTool()
		{
			var tf = new MathPixFrame (this) 
			{ 
				Margin = 0, 
				Padding = 0, 
				WidthRequest = this.PageWidthDp,
				HeightRequest = this.PageHeightDp,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HasShadow = false
			};

			// tool as active canvas
			this.Tool = new MathPixTool (this) 
			{ 
				Margin = 0, 
				Padding = 0, 
				WidthRequest = this.PageWidthDp,
				HeightRequest = this.PageHeightDp,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				BackgroundColor = Color.Transparent
			};
			// The tool sits inside the frame, so only the frame is placed in the layout, at the
			// top-left corner.
			tf.Content = this.Tool;

			this.MainLayout.Children.Add(tf,  new Point(0, 0));
		}

		// ========================================
		private void AddLabel()
		{
			this.InstructionLabel = new Label ();
			this.InstructionLabel.WidthRequest = this.PageWidthDp;
			// Non-English text gets twice the height, leaving room for a second line of wrapped
			// instructions.
			this.InstructionLabel.HeightRequest = Globals.isEnglish() ? 30 : 60;
			this.InstructionLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
			this.InstructionLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
			this.InstructionLabel.HorizontalTextAlignment = TextAlignment.Center;
			this.InstructionLabel.Text = Settings.GetStringResourceValue ("mathpix_crop_label");
			this.InstructionLabel.TextColor = Color.White;
			this.InstructionLabel.FontSize = 22;

			// y-offset differs between Android and iOS
			float yLabel = this.IsAndroid ? (this.PageHeightDp * 0.1f) : (this.PageHeightDp * 0.2f);
			// On a 640 dp page the label sits at y 64 on Android and y 128 on iOS.
			this.MainLayout.Children.Add (this.InstructionLabel,  new Point(0, yLabel));
		}

		// ========================================
		private void AddAirplaneButton()
		{
			var AirplaneClick = new EventHandler ((object e, EventArgs s) => 
			{
				// Clicks during an upload return at once, so only one request is ever in flight
				// from this form.
				if (this.Uploading) 
				{ 
					return; 
				}
				this.CropAndProcess();
			});

			this.Airplane = new IconButton { Text = "Submit your problem", TextColor = Color.Transparent };
			this.Airplane.Margin = 0;
			this.Airplane.WidthRequest = 50;
			this.Airplane.HeightRequest = 50;
			this.Airplane.HorizontalOptions = LayoutOptions.CenterAndExpand;
			this.Airplane.VerticalOptions = LayoutOptions.CenterAndExpand;
			this.Airplane.Clicked += AirplaneClick;

			// The button is centred horizontally and kept 25 dp above the bottom; a 360 by 640 dp
			// page puts it at (155, 565).
			float xAirplane = (this.PageWidthDp - 50) / 2;
			float yAirplane = this.PageHeightDp - 50 - 25;
			this.MainLayout.Children.Add(this.Airplane,  new Point(xAirplane, yAirplane));
		}

		// ========================================
		private void AddActivityIndicator()
		{
			// Replaces Airplane when executing upload/parsing
			this.Spinner = new ActivityIndicator();
			this.Spinner.WidthRequest = 50;
			this.Spinner.HeightRequest = 50;
			this.Spinner.Color = Color.White;
			this.Spinner.HorizontalOptions = LayoutOptions.CenterAndExpand;
			this.Spinner.VerticalOptions = LayoutOptions.CenterAndExpand;
			this.Spinner.IsRunning = true;
			this.Spinner.IsVisible = false;

			// Uses the same position as the button, so the spinner takes the button's exact spot
			// when the visibility is swapped.
			float xSpinner = (this.PageWidthDp - 50) / 2;
			float ySpinner = this.PageHeightDp - 50 - 25;
			this.MainLayout.Children.Add(this.Spinner, new Point(xSpinner, ySpinner));
		}

		// ========================================
		private void CropAndProcess()
		{
			// The casts truncate, so a page width of 1079.6 px becomes 1079.
			int pageWidthPx = (int)this.PageWidthPx, pageHeightPx = (int)this.PageHeightPx;
			// I do not know why the transformation does not work in Android
			Rectangle cropRect = this.Tool.Crop;
			if (!this.IsAndroid)
			{
				// iOS needs the crop expressed in image pixels with the vertical axis flipped;
				// Android passes the tool's rectangle unchanged.
				cropRect = this.TransformIos();
			}

			byte[] imageData = MathPixProcessor.GetImageDataFromCrop (pageWidthPx, pageHeightPx, this.ImageFilepath, cropRect);

			if (this.CropOnly)
			{
				MathPixProcessor.SaveCroppedImage (imageData, (int)cropRect.Width, (int)cropRect.Height);
				// In crop-only mode the upload never runs and no math event is raised.
				this.ImageCropped.Invoke ();
				return;
			}
			// The returned task is not awaited, so this method returns while the upload continues
			// and its results arrive only through the events.
			this.UploadCrop (imageData);
		}

		// ========================================
		private async Task UploadCrop(byte[] data)
		{
			// An empty crop reports an error without building a request or touching the button and
			// spinner.
			if (data.Length == 0) 
			{
				this.AsciiMathError.Invoke ();
				return;
			}
			// The flag is set before the first await, so a click arriving during the request
			// already sees it.
			this.Uploading = true;
			this.Airplane.IsVisible = false;
			this.Spinner.IsVisible = true;

			// An environment variable can replace the endpoint; without it the built-in address is
			// used.
			var request = WebRequest.CreateHttp( Environment.GetEnvironmentVariable("ZALLETO_MATHPIX_URL") ?? "https://api.mathpix.com/v3/latex" );
			request.Method = "POST";
			request.ContentType = "application/json";
			request.Headers["app_id"] = "YOUR_APP_ID";
			request.Headers["app_key"] = "YOUR_APP_KEY";
			request.Accept = "application/json";

			var payload = new MathPixPayload (data);
			// Newtonsoft keeps the lowercase property names, so the body keys are formats and src,
			// exactly as named in MathPixPayload.
			string json = Newtonsoft.Json.JsonConvert.SerializeObject (payload);
			byte[] payloadData = System.Text.Encoding.UTF8.GetBytes (json);

			MathPixDataResponse responseObj;
			// A failed request or an error status reads as no math found, so the spinner stops and
			// the button answers again.
			try
			{
				var stream = await request.GetRequestStreamAsync ();
				stream.Write (payloadData, 0, payloadData.Length);
				// The request body must be written and closed before GetResponseAsync is called,
				// or the request is not complete.
				stream.Dispose ();

				var response = await request.GetResponseAsync ();
				stream = response.GetResponseStream ();
				string content;
				using (var reader = new StreamReader( stream, Encoding.UTF8 ))
				{
					content = await reader.ReadToEndAsync ();
				}
				stream.Dispose ();
				// Only WebException is caught below; the default response built there has a null
				// asciimath, which leads to the error event.
				responseObj = Newtonsoft.Json.JsonConvert.DeserializeObject <MathPixDataResponse>(content);
			}
			catch (WebException)
			{
				responseObj = new MathPixDataResponse ();
			}

			// The button and spinner are restored before either event fires, whichever way the
			// request ended.
			this.Uploading = false;
			this.Airplane.IsVisible = true;
			this.Spinner.IsVisible = false;

			if (string.IsNullOrEmpty (responseObj.asciimath))
			{
				this.AsciiMathError.Invoke ();
				return;
			}

			// A non-empty asciimath counts as success regardless of the error field or the
			// confidence value.
			this.AsciiMathFound.Invoke (responseObj.asciimath, responseObj.latex_confidence);
		}

		// ========================================
		private Rectangle TransformIos ()
		{
			// Ratios are image pixels per page pixel; a 3000 px image on a 1000 px page gives an
			// xRatio of 3.
			float xRatio = this.ImageWidth / this.PageWidthPx;
			float yRatio = this.ImageHeight / this.PageHeightPx;
			// Note this is the first transformation, to the actual image's dimensions
			// The final transformation needs to be a cropping of image.
			double left = this.Tool.Crop.Left * xRatio;
			// The vertical axis is flipped: with PageHeightPx 2000, yRatio 2, crop Top 500 and
			// Bottom 800, top becomes (2000-800)*2 = 2400 and bottom (2000-500)*2 = 3000.
			double top = (this.PageHeightPx - this.Tool.Crop.Bottom) * yRatio;
			double right = this.Tool.Crop.Right * xRatio;
			double bottom = (this.PageHeightPx - this.Tool.Crop.Top) * yRatio;

			// Continuing the example, a crop from Left 100 to Right 400 with xRatio 3 becomes x
			// 300 and width 900, with y 2400 and height 600.
			return new Rectangle(left, top, right - left, bottom - top);
		}
    }

	// =======================================================================
    public class MathPixPayload
    {
		public System.Collections.Generic.List<string> formats { get; set; }
		public string src { get; set; }

		public MathPixPayload(byte[] data)
		{
			// Asks the service only for the asciimath format; UploadCrop reads asciimath and
			// latex_confidence from the reply.
			formats = new System.Collections.Generic.List<string>();
			formats.Add ("asciimath");

			var imageData = System.Convert.ToBase64String( data );
			// The bytes are always labelled as JPEG in the data URI, whatever format
			// GetImageDataFromCrop produced.
			src = "data:image/jpeg;base64," + imageData;
		}
    }

	/// <summary>
	/// These property names mirror the service's JSON keys, so Newtonsoft fills them directly; keys
	/// absent from a reply leave nulls or zeros.
	/// </summary>
	public class MathPixDataResponse
	{
		public System.Collections.Generic.List<string> detection_list { get; set; }
		public MathPixDetectionMap detection_map { get; set; }
		public string error { get; set; }
		public string asciimath { get; set; }
		public decimal latex_confidence { get; set; }
		public MathPixPosition position { get; set; }
	}

    public class MathPixDetectionMap
    {
		public bool contains_chart { get; set; }
		public bool contains_diagram { get; set; }
		public bool contains_geometry { get; set; }
		public bool contains_graph { get; set; }
		public bool contains_table { get; set; }
		/// <summary>
		/// These three are decimals rather than flags, unlike the contains_ fields above them.
		/// </summary>
		public decimal is_inverted { get; set; }
		public decimal is_not_math { get; set; }
		public decimal is_printed { get; set; }
    }
	// ========================================
    public class MathPixPosition
    {
		public int width { get; set; }
		public int height { get; set; }
		public int top_left_x { get; set; }
		public int top_left_y { get; set; }
    }
}
