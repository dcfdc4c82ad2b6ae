using System;

using TTDotNet.Engine.Vehicles;

namespace TTDotNet.Engine.Companies
{
    /// <summary>
    /// A business operated by a player.
    /// </summary>
	public class Company
    {
        private string companyName;
        private string managerName;

        /// <summary>
        /// Recorded but never read here.
        /// </summary>
        private DateTime inaugDate;             // the date when the company was set up
        private System.Drawing.Color companyColor;
        private decimal companyFunds;

        private Fleet fleet;

        /// <summary>
        /// Construct a company based on a <code>DateTime</code> of its creation.
        /// </summary>
        /// <param name="creationDate">The instance when the company was set up</param>
        public Company(DateTime creationDate)
        {
            companyName = "Pat Jordan Transport";
            managerName = "Pat Jordan";
            inaugDate = creationDate;
            companyColor = System.Drawing.Color.Blue;
            // Every new company starts with 100000 in funds.
            companyFunds = 100000m;
            fleet = new Fleet();
        }

        ///<summary>
        ///Gets this company's <code>Fleet</code>.
        ///</summary>
        public Fleet Fleet
        {
            get { return fleet; }
        }

        /// <summary>
        /// Gets the <code>Company</code>'s name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.companyName;
            }
        }

        public decimal BankBalance
        {
            get
            {
                // Rounds only the displayed value. The internal funds keep full decimal precision.
                return decimal.Round(this.companyFunds, 2);
            }
        }

        private void SetCompanyName(string name)
        {
            companyName = name;
        }

        private void SetManagerName(string name)
        {
            managerName = name;
        }

        private void SetColor(System.Drawing.Color color)
        {
            companyColor = color;
        }

        public void AddVehicle(Vehicle vehicle)
        {
            fleet.Add(vehicle, vehicle.VehicleInformation.VehicleType);
        }

        /// <summary>
        /// Gets the <code>Company</code>'s name.
        /// </summary>
        /// <returns>The <code>Company</code>'s name</returns>
        public string GetCompanyName()
        {
            return this.companyName;
        }

        /// <summary>
        /// Adds funds to the <code>Company</code>'s bank balance.
        /// </summary>
        /// <param name="moneyEarnt">The amount to add</param>
        public void AddFunds(decimal moneyEarnt)
        {
            this.companyFunds = companyFunds + moneyEarnt;
        }

        /// <summary>
        /// Remove funds from the <code>Company</code>'s total.
        /// </summary>
        /// <param name="moneyRequired">The amount to remove</param>
        /// <param name="importance">True if it's critical the company gets 
        /// the money otherwise if funds are insufficient false is returned.</param>
        /// <returns>True if the removal was a sucess otherwise false</returns>
		public bool RemoveFunds(decimal moneyRequired, bool importance)
        {
            // A critical charge always succeeds and can drive the balance negative. Otherwise the
            // amount must be strictly below the funds, so spending exactly the whole balance is
            // refused. Example: 100 with funds of 100 returns false.
            if (importance || moneyRequired < companyFunds)
            {
                companyFunds = companyFunds - moneyRequired;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the <code>Company</code>'s state.
        /// </summary>
        /// <param name="elapsedRealTime">The amount of 'actual' time that has passed
        /// since the last update</param>
        /// <param name="elapsedGameTime">The amount of 'game' time that has
        /// passed since the last update</param>
        public void Update(float elapsedRealTime, TimeSpan elapsedGameTime)
        {
            fleet.Update(elapsedRealTime, elapsedGameTime);
        }

	}
}
