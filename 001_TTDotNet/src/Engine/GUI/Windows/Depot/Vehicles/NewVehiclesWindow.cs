/*
 * Builds a depot window for buying new vehicles. The constructor lays out a background, a close
 * button, a title bar, a list box with one radio-button row per model, a summary label and two
 * buttons at the bottom. The window height is computed from the row and line counts. Choosing a
 * row moves the radio selection and rewrites the summary text. Build Vehicle charges the player's
 * company the model's cost and, only if that succeeds, creates a RoadVehicle at the depot's
 * location and adds it to the world. The model list and summary read RoadVehicle.VehicleInfos;
 * vehcType only changes the summary height.
 */
using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;
using MsDxVector = Microsoft.DirectX.Vector3;
using System.Windows.Forms;

using TTDotNet.Engine.Stations.Depot;
using TTDotNet.Engine.Vehicles;

namespace TTDotNet.Engine.GUI.Windows.Depot.Vehicles
{
    public class NewVehiclesWindow : Window
    {
        /// <summary>
        /// Layout units: cSize is the height of the close button, the title bar and the bottom
        /// buttons, and border is the gap between controls.
        /// </summary>
        private int cSize = 24, border = 2, vehicleRows = 10, vehicleWidth = 400;
        private int vehicleHeight = 25, summaryLineHeight = 25, summaryLines = 5;

        private int listboxNum;
        private VehicleType type;
        private int summaryControlStart;

        private RadioGroup radioGroup;
        private ListBox vehicleLB;
        private Stations.Depot.Depot depot;
        
        public NewVehiclesWindow( PointF screenLocation, VehicleType vehcType, Stations.Depot.Depot depot )
        {
            this.depot = depot;

            type = vehcType;
            // Rail windows get one more summary line, which makes the window 25 units taller.
            if ( vehcType == VehicleType.Rail )
                summaryLines = 6;

            // With the defaults, w = 400 + 4 = 404 and h = 48 + 250 + (25 * 2) + 125 = 473, or 498
            // for Rail.
            int w = vehicleWidth + 2 * border;
            int h = 2*cSize + (vehicleRows * vehicleHeight) +
                ( ( vehicleRows*2 + 5 ) * border ) +
                summaryLineHeight*summaryLines;
            this.SetScreenRectangle( new RectangleF( screenLocation, new SizeF( w, h ) ) );

            int i = 0;

            // Slot 0 is a background label filling the whole window.
            windowControls[i++] = new Label( new RectangleF( new PointF( 0, 0 ), new SizeF( w, h ) ), "",
                1f, Color.Black, "Arial", Game.textureCacher.LoadTexture( "artwork/colours/dark_spring_green.jpg" ),
                DrawTextFormat.Center | DrawTextFormat.VerticalCenter );

            windowControls[i++] = new Buttons.CloseButton( new RectangleF( new PointF( border, border ),
                        new SizeF( cSize, cSize ) ),
                Game.textureCacher.LoadTexture( "artwork/128/close.jpg" ),
                Game.textureCacher.LoadTexture( "artwork/128/closeDown.jpg" ),
                this );

            // The title bar starts just right of the close button at x = 24 + 4 = 28 and is 404 -
            // 30 = 374 wide.
            windowControls[i++] = new TitleBar( new RectangleF( new PointF( cSize + 2 * border, border ),
                new SizeF( w - ( cSize + 3 * border ), cSize ) ),
                "New Road Vehicles",
                14f, Color.White, "Arial",
                Game.textureCacher.LoadTexture( "artwork/colours/ttdOrange.jpg" ), this );


            // Each list row is vehicleHeight + 2 * border = 29 tall, so ten rows give a list 290
            // high.
            windowControls[i++] = new ListBox( new RectangleF(
                new PointF( border, cSize + ( 2 * border ) ),
                new SizeF( w - ( 2 * border ), vehicleRows * ( vehicleHeight + 2 * border ) ) ),
                18f, "", 1f, Color.Black, "Arial", vehicleHeight + border * 2,
                Game.textureCacher.LoadTexture( "artwork/colours/black.jpg" ) );
            // A typed reference is kept so the selection handler and SetupSummary can read
            // SelectedItem.
            vehicleLB = windowControls[i - 1] as ListBox;
            vehicleLB.OnSelectionChanged += new ListBox.ListBoxDelegate( this.NewVehiclesWindow_OnSelectionChanged );

            // The radio group must exist before LoadVehicles fills it, and the rows must exist
            // before SetupSummary indexes the models by SelectedItem.
            radioGroup = new RadioGroup();
            LoadVehicles();

            // The summary label goes in slot 4, after the background, close button, title bar and
            // list box; SetupSummary writes to this slot.
            summaryControlStart = i;
            float x = border;
            // y = 6 + 24 + 290 = 320, just below the list box.
            float y = ( 3 * border ) + cSize + ( vehicleLB.Size.Height );

            windowControls[i++] = new Label( new RectangleF( new PointF( x, y ),
                new SizeF( w - ( 2 * border ), summaryLines * summaryLineHeight ) ), "", 14f, Color.White, "Arial",
                Game.textureCacher.LoadTexture( "artwork/colours/ttdGrey.jpg" ),
                DrawTextFormat.Top | DrawTextFormat.Left );

            // The summary label has to be in its slot before this call writes text into it.
            SetupSummary();

            // The arithmetic is integer: (404 - 24 - 10) / 2 = 185, and both buttons sit at y =
            // 473 - 24 - 2 = 447.
            float buttonW = ( w - cSize - ( 5 * border ) ) / 2;
            windowControls[i++] = new GameButton(
                new RectangleF( new PointF( border, h - cSize - border ),
                new SizeF( buttonW, cSize ) ),
                "Build Vehicle", 14f, Color.Black, "Arial",
                Game.textureCacher.LoadTexture( "artwork/colours/ttdGrey.jpg" ),
                Game.textureCacher.LoadTexture( "artwork/colours/silver.jpg" ) );
            windowControls[i - 1].OnControl += new Control.ControlDelegate( BuildVehicle );

            // The second button starts at x = 4 + 185 = 189.
            windowControls[i++] = new GameButton(
                new RectangleF( new PointF( ( 2 * border ) + buttonW, h - cSize - border ),
                new SizeF( buttonW, cSize ) ),
                "Rename", 14f, Color.Black, "Arial",
                Game.textureCacher.LoadTexture( "artwork/colours/ttdGrey.jpg" ),
                Game.textureCacher.LoadTexture( "artwork/colours/silver.jpg" ) );
        }

        private void NewVehiclesWindow_OnSelectionChanged()
        {
            // Radio keys equal row indices, so the list box's selected row picks the matching
            // radio button.
            radioGroup.Select( vehicleLB.SelectedItem );
            SetupSummary();
        }

        private void LoadVehicles()
        {
            radioGroup.Clear();

            int k = 0;
            System.Collections.Generic.List<VehicleInfo> vehicles = RoadVehicle.VehicleInfos;
            for ( int i = 0; i < vehicles.Count; i++ )
            {
                ListableItem row = vehicleLB.AddItem();
                // Both states use the same grey texture; a selected button is shown by its white
                // text instead.
                RadioButton button = new RadioButton( 1,
                    new RectangleF( new PointF( border, border ),
                    new SizeF( vehicleWidth - cSize, vehicleHeight ) ),
                    vehicles[i].ModelName,
                    14f, Color.Black, "Arial", false,
                    true, Game.textureCacher.LoadTexture( "artwork/colours/ttdGrey.jpg" ),
                    Game.textureCacher.LoadTexture( "artwork/colours/ttdGrey.jpg" ) );
                button.SetSelectedFontColour( Color.White );
                // k advances together with i, so each radio key matches its row index and its
                // index in VehicleInfos.
                radioGroup.Add( k++, button );
                row.AddControl( button );
                // The first model starts selected when the window opens.
                if ( i == 0 )
                    button.Select();
            }
        }

        private void SetupSummary()
        {
            int i = summaryControlStart;
            float y = Area.Height - cSize - 2 * border - summaryLines * summaryLineHeight;
            float x = Area.Width;

            System.Collections.Generic.List<VehicleInfo> vehicles = RoadVehicle.VehicleInfos;
            // SelectedItem is used directly as an index into VehicleInfos, which relies on the
            // rows having been added in the same order.
            int selected = vehicleLB.SelectedItem;

            string summary = "Cost: £" + vehicles[selected].Cost + " Speed: " + vehicles[selected].MaxSpeed +
                " mph";
            summary += "\nRunning Cost: £" + vehicles[selected].MaintenanceCost + "/yr";
            summary += "\nCapacity: " + vehicles[selected].CapacityInfo;
            // The year shown as Designed is one less than the year of YearInvented; a model
            // invented in 1950 shows 1949.
            summary += "\nDesigned: " + ( vehicles[selected].YearInvented.Year - 1 ) + " Life: " + vehicles[selected].ModelLife
                + " years";
            summary += "\nMax. Reliability: " + vehicles[selected].MaxReliability + "%";

            windowControls[i].Text = summary;
        }

        private void BuildVehicle( Object data, Object tag )
        {
            // The vehicle is created only when RemoveFunds reports success for the model's cost;
            // when it fails, nothing happens.
            if ( Game.gameWorld.GetCompany( Game.playerNumber ).RemoveFunds( RoadVehicle.VehicleInfos[vehicleLB.SelectedItem].Cost, false ) )
            {
                // The new vehicle is given a default DateTime and starts at the depot's
                // coordinates, converted to a Direct3D vector.
                RoadVehicle rv = new RoadVehicle( "My First", RoadVehicle.VehicleInfos[vehicleLB.SelectedItem],
                    Game.gameWorld.GetCompany(Game.playerNumber), new DateTime(), new MsDxVector( depot.Location.X, depot.Location.Y, depot.Location.Z ) );
                Game.gameWorld.AddVehicle( 0, rv );
            }
            else
            {

            }
        }
    }
}
