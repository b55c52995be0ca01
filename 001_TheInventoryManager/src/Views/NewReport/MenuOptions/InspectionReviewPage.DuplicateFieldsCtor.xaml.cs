        /*
         * Declares the page's label, grid and stack layout fields, and a constructor that loads
         * the XAML layout and then calls VerifyThread.
         */
        #region Controls
        private Label lblTitle;
        private Grid grdNavigationBar;
        private Label lblTitlebarText;
        private StackLayout slInspView;
        private Label lblNoRecords;
        #endregion

        #region Constructor
        public InspectionReviewPage(string strHighlightCondition = "")
        {
            InitializeComponent();

            // Runs after InitializeComponent, so the page's XAML elements are already built when
            // it is called.
            VerifyThread();
        }


        #endregion
