/*
 * Builds a self-contained HTML maintenance report for one parking and writes it to a folder. All
 * markup goes into one shared StringBuilder. Device tallies come from walking the parking model's
 * com lines, while the version, full-log and error-log tables are read from the cells and cell
 * colours of seven grids. GenerateHtml must call the Build_ methods in a fixed order, because
 * Build_Header and Build_Footer open and close the divs that every section in between sits inside.
 * Save then writes output.html and copies each script and stylesheet asset from the current
 * directory into the report folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.IO;

namespace MaintenanceTool.Classe.Utility
{
    /// <summary>
    /// Holds one report in progress. Every Build_ method appends to the same stringBuilder and
    /// nothing clears it, so calling GenerateHtml or Save a second time on one instance appends a
    /// further full page after the first.
    /// </summary>
    class Html
    {
        /// <summary>
        /// The parking model. The constructor reads its name, version and technician once. It is
        /// read again later for its com lines, its plane list and the two calibration flags that
        /// choose the wider sensor tables.
        /// </summary>
        private Parking element;
        private String parkingName;
        private String parkingVersion;
        private String technician;
        /// <summary>
        /// Each of the seven grids feeds three tables: a version tally, a full log and an error
        /// log. Column 1 is read as the version, and columns 0 to 3 (0 to 6 with calibration)
        /// become the logged cells.
        /// </summary>
        private DataGridView con;
        private DataGridView sen;
        private DataGridView ble;
        private DataGridView vms;
        private DataGridView sortie;
        private DataGridView zalnorio;
        private DataGridView fcsen;
        private StringBuilder stringBuilder;

        /// <summary>
        /// Only references to the grids are kept, so the tables reflect the grid contents at the
        /// moment GenerateHtml runs, not at construction.
        /// </summary>
        public Html(Parking element, DataGridView concentrator, DataGridView sensor, DataGridView vms, DataGridView vmssortie, DataGridView ble,DataGridView zalnorio, DataGridView fc)
        {
            this.element = element;
            // The upper-cased name appears in both the page title and the heading. ToUpper is
            // called on element.name directly, so a parking whose name is null throws a
            // NullReferenceException here.
            this.parkingName = element.name.ToUpper();
            this.parkingVersion = element.version;
            this.technician = element.technicien;
            this.con = concentrator;
            this.sen = sensor;
            this.ble = ble;
            this.vms = vms;
            this.sortie = vmssortie;
            this.zalnorio = zalnorio;
            this.fcsen = fc;


            // stringBuilder starts empty and is only ever appended to. Save writes its whole
            // content as the page.
            stringBuilder = new StringBuilder();
        }

        /// <summary>
        /// Starts the document and writes the complete head. It leaves seven divs open:
        /// container-fluid, an outer row and its col-12, the first tab-content, the Parking
        /// informations pane, and a row holding a col-12 mb-5. Build_Presentation_Card closes that
        /// col-12 mb-5 after drawing its progress bar.
        /// </summary>
        public void Build_Header()
        {
            stringBuilder.AppendLine("<!DOCTYPE html>");
            stringBuilder.AppendLine("<html lang=\"en\">");
            stringBuilder.AppendLine("<head>");
            stringBuilder.AppendLine("<title>REPORT: " + this.parkingName + "</title>");
            stringBuilder.AppendLine("<!-- Required meta tags -->");
            stringBuilder.AppendLine("<meta charset=\"utf-8\">");
            stringBuilder.AppendLine("<meta name=\"viewport\" content=\"width=device-width, initial-scale=1, shrink-to-fit=no\">");
            stringBuilder.AppendLine("<!-- Bootstrap CSS -->");
            stringBuilder.AppendLine("<link rel=\"stylesheet\" href=\"./ressources/css/bootstrap.min.css\">");
            stringBuilder.AppendLine("<link rel=\"stylesheet\" href=\"./ressources/css/dataTables.bootstrap4.min.css\">");
            stringBuilder.AppendLine("<link rel=\"stylesheet\" href=\"./ressources/css/bootstrap-select.min.css\">");
            stringBuilder.AppendLine("<style>");
            stringBuilder.AppendLine(".nav-pills .nav-link {");
            stringBuilder.AppendLine("margin-top: 5px;");
            stringBuilder.AppendLine("margin-right: 10px;");
            stringBuilder.AppendLine("margin-left: 10px;");
            stringBuilder.AppendLine("background-color: white;");
            stringBuilder.AppendLine("}");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("#levelMenu .list-group-item {");
            stringBuilder.AppendLine("padding-top: 0.2rem;");
            stringBuilder.AppendLine("padding-bottom: 0.2rem;");
            stringBuilder.AppendLine("}");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("#levelMenu .list-group-item.active {");
            stringBuilder.AppendLine("background-color: #4BC0EB;");
            stringBuilder.AppendLine("border-color: #4BC0EB;");
            stringBuilder.AppendLine("}");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("#levelMenu .list-group-item:hover {");
            stringBuilder.AppendLine("background-color: #4BC0EB;");
            stringBuilder.AppendLine("border-color: #4BC0EB;");
            stringBuilder.AppendLine("color: white;");
            stringBuilder.AppendLine("cursor: pointer;");
            stringBuilder.AppendLine("}");
            stringBuilder.AppendLine("</style>");
            stringBuilder.AppendLine("</head>");
            stringBuilder.AppendLine("<body>");
            stringBuilder.AppendLine("<div class=\"container-fluid\">");
            stringBuilder.AppendLine("<div class=\"container\">");
            stringBuilder.AppendLine("<div class=\"row\">");
            stringBuilder.AppendLine("<div class=\"page-header mt-5 mb-3\">");
            // The heading joins the upper-cased name with element.version. For example, a parking
            // named north at version 3 shows NORTH - Master 3.
            stringBuilder.AppendLine("<h1 class=\"text-primary\">" + this.parkingName + " - Master " + this.parkingVersion + "</h1>");
            // The timestamp is the local time when the header is built, formatted as
            // year-month-day followed by hours, minutes and seconds on a 24-hour clock.
            stringBuilder.AppendLine("<h3 class=\"text-secondary\">" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</h3>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("<div class=\"row\">");
            stringBuilder.AppendLine("<div class=\"col-12\">");
            stringBuilder.AppendLine("<!-- FIRST TAB (Informations, full log, error log) -->");
            stringBuilder.AppendLine("<div class=\"container\">");
            stringBuilder.AppendLine("<nav>");
            stringBuilder.AppendLine("<div class=\"nav nav-tabs\" id=\"nav-tab\" role=\"tablist\">");
            // The four links point by href to pane ids that later methods emit: nav-description
            // here, nav-full-log in Build_Full_Log, nav-error-log in Build_Error_Log and nav-map
            // in Build_Map. Renaming either side stops that tab from switching.
            stringBuilder.AppendLine("<a class=\"nav-item nav-link active\" id=\"nav-description-tab\" data-toggle=\"tab\" href=\"#nav-description\" role=\"tab\" aria-controls=\"nav-home\"");
            stringBuilder.AppendLine("aria-selected=\"true\">Parking informations</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-full-log-tab\" data-toggle=\"tab\" href=\"#nav-full-log\" role=\"tab\" aria-controls=\"nav-profile\"");
            stringBuilder.AppendLine("aria-selected=\"false\">Full log</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-error-log-tab\" data-toggle=\"tab\" href=\"#nav-error-log\" role=\"tab\" aria-controls=\"nav-contact\"");
            stringBuilder.AppendLine("aria-selected=\"false\">Error log</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-map-tab\" data-toggle=\"tab\" href=\"#nav-map\" role=\"tab\" aria-controls=\"nav-map\"");
            stringBuilder.AppendLine("aria-selected=\"false\">Map</a>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</nav>");
            stringBuilder.AppendLine("</div>");
            // The panes of all four top tabs are siblings inside this tab-content. It stays open
            // until the first of the four closing divs in Build_Footer.
            stringBuilder.AppendLine("<div class=\"tab-content pt-5\" id=\"nav-tabContentFirst\">");
            stringBuilder.AppendLine("<!-- ");
            stringBuilder.AppendLine("##################################");
            stringBuilder.AppendLine("START parking informations ");
            stringBuilder.AppendLine("##################################");
            stringBuilder.AppendLine("-->");
            // Of the top-level panes, only this one carries both show and active, so Parking
            // informations is the tab visible when the page loads.
            stringBuilder.AppendLine("<div class=\"container tab-pane fade show active\" id=\"nav-description\" role=\"tabpanel\" aria-labelledby=\"nav-description-tab\">");
            stringBuilder.AppendLine("<!-- BLOCK OF INFORMATIONS -->");
            stringBuilder.AppendLine("<div class=\"row\">");
            stringBuilder.AppendLine("<div class=\"col-12 mb-5\">");



        }

        /// <summary>
        /// Tallies devices by kind and state from the parking model, not from the grids. It then
        /// draws a three-colour progress bar and three cards of counts. It closes the col-12 mb-5
        /// and the row left open by Build_Header, so it must follow that method directly.
        /// </summary>
        public void Build_Presentation_Card()
        {
            int concentratorTotal = 0;
            int sensorTotal = 0;
            int bleTotal = 0;
            int vmsTotal = 0;
            int vmsSortieTotal = 0;
            int zalnorioTotal = 0;
            int fcsensorTotal = 0;

            int concentratorWarning = 0;
            int bleWarning = 0;
            int sensorWarning = 0;
            int fcsensorWarning = 0;
            int vmsWarning = 0;
            int vmsSortieWarning = 0;
            int zalnorioWarning = 0;

            int concentratorError = 0;
            int bleError = 0;
            int sensorError = 0;
            int fcsensorError = 0;
            int vmsError = 0;
            int vmsSortieError = 0;
            int zalnorioError = 0;


            foreach (ComLine comLine in element.comLine)
            {
                // Only lines with isAfapark set are counted. Devices on other lines appear
                // neither in the totals nor in the bar.
                if (comLine.isAfapark)
                {

                    foreach (Concentrator concentrator in comLine.concentrator)
                    {
                        concentratorTotal++;

                        // Error is checked before warning, so a device with both flags counts only
                        // as an error. Each device therefore adds to at most one of the two
                        // tallies, which keeps ok at zero or above.
                        if (concentrator.error)
                        {
                            concentratorError++;
                        }
                        else if (concentrator.warning)
                        {
                            concentratorWarning++;
                        }

                        foreach (Sensor sensor in concentrator.sensor)
                        {
                            sensorTotal++;
                            if (sensor.error)
                            {
                                sensorError++;
                            }
                            else if (sensor.warning)
                            {
                                sensorWarning++;
                            }
                        }
                        foreach (Ble ble in concentrator.ble)
                        {
                            bleTotal++;
                            if (ble.error)
                            {
                                bleError++;
                            }
                            else if (ble.warning)
                            {
                                bleWarning++;
                            }
                        }
                        foreach (Vms vms in concentrator.vms)
                        {
                            vmsTotal++;
                            if (vms.error)
                            {
                                vmsError++;
                            }
                            else if (vms.warning)
                            {
                                vmsWarning++;
                            }
                        }

                        foreach (VmsSortie vms in concentrator.vmsSortie)
                        {
                            vmsSortieTotal++;
                            if (vms.error)
                            {
                                vmsSortieError++;
                            }
                            else if (vms.warning)
                            {
                                vmsSortieWarning++;
                            }
                        }
                        foreach (Afalink zalnorio in concentrator.afalink)
                        {
                            zalnorioTotal++;
                            if (zalnorio.error)
                            {
                                zalnorioError++;
                            }
                            else if (zalnorio.warning)
                            {
                                zalnorioWarning++;
                            }
                            // Sensors under a zalnorio are counted as FC sensors, apart from the
                            // concentrator's own sensors. A device sits on exactly one of these
                            // two branches, so it is never counted twice.
                            foreach (Sensor fcSensor in zalnorio.sensor)
                            {
                                fcsensorTotal++;
                                if (fcSensor.error)
                                {
                                    fcsensorError++;
                                }
                                else if (fcSensor.warning)
                                {
                                    fcsensorWarning++;
                                }
                            }

                        }
                    }
                }
            }

            // All seven kinds are summed into one bar. The Total, Warning and Error cards below
            // still show each kind separately. For an empty parking, total, warning, error and ok
            // are all 0.
            float total = concentratorTotal + sensorTotal + bleTotal + vmsTotal + vmsSortieTotal + zalnorioTotal + fcsensorTotal;
            float warning = concentratorWarning + sensorWarning + bleWarning + vmsWarning + vmsSortieWarning + zalnorioWarning + fcsensorWarning;
            float error = concentratorError + sensorError + bleError + vmsError + vmsSortieError + zalnorioError + fcsensorError;
            float ok = total - warning - error;

            stringBuilder.AppendLine("<div class=\"progress\">");

            // The counts are floats, so 100 / total is not integer division, and a total of 0 is
            // taken as 1 so that an empty parking gives widths of 0. For example, with
            // total 20, ok 15, warning 3 and error 2, the three widths are 75, 15 and 10 and add
            // up to 100. Replace turns a culture decimal comma into the dot that CSS needs, as in
            // "7,5" becoming "7.5".
            stringBuilder.AppendLine("<div class=\"progress-bar bg-success\" role=\"progressbar\" style=\"width: " + ((100 / Math.Max(total, 1)) * (ok)).ToString().Replace(',','.') + "%\" aria-valuenow=\"15\" aria-valuemin=\"0\" aria-valuemax=\"100\"></div>");
            stringBuilder.AppendLine("<div class=\"progress-bar bg-warning\" role=\"progressbar\" style=\"width: " + ((100 / Math.Max(total, 1)) * (warning)).ToString().Replace(',','.') + "%\" aria-valuenow=\"30\" aria-valuemin=\"0\" aria-valuemax=\"100\"></div>");
            stringBuilder.AppendLine("<div class=\"progress-bar bg-danger\" role=\"progressbar\" style=\"width:" + ((100 / Math.Max(total, 1)) * (error)).ToString().Replace(',','.') + "%\" aria-valuenow=\"20\" aria-valuemin=\"0\" aria-valuemax=\"100\"></div>");


            stringBuilder.AppendLine("</div>");

            // Closes the col-12 mb-5 from Build_Header, so the bar spans the full width. The three
            // cards below sit in col-md-4 columns, which place them side by side on medium screens
            // and wider.
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("<div class=\"col-12 col-md-4\">");
            stringBuilder.AppendLine("<div class=\"card\">");
            stringBuilder.AppendLine("<h5 class=\"card-header\">Total</h5>");
            stringBuilder.AppendLine("<div class=\"card-body\">");
            stringBuilder.AppendLine("<ul class=\"list-group list-group-flush\">");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Concentrator<span class=\"badge badge-primary badge-pill\">" + concentratorTotal + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Sensor<span class=\"badge badge-primary badge-pill\">" + sensorTotal + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Vms<span class=\"badge badge-primary badge-pill\">" + vmsTotal +  "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Vms sortie<span class=\"badge badge-primary badge-pill\"> " + vmsSortieTotal + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("ble<span class=\"badge badge-primary badge-pill\">" + bleTotal + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Zalnorio<span class=\"badge badge-primary badge-pill\">" + zalnorioTotal + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("FC Sensor<span class=\"badge badge-primary badge-pill\">" + fcsensorTotal + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("</ul>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("<div class=\"col-12 col-md-4\">");
            stringBuilder.AppendLine("<div class=\"card\">");
            stringBuilder.AppendLine("<h5 class=\"card-header\">Warning</h5>");
            stringBuilder.AppendLine("<div class=\"card-body\">");
            stringBuilder.AppendLine("<ul class=\"list-group list-group-flush\">");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Concentrator");
            stringBuilder.AppendLine("<span class=\"badge badge-warning badge-pill\">" + concentratorWarning + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Sensor");
            stringBuilder.AppendLine("<span class=\"badge badge-warning badge-pill\">" + sensorWarning + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Vms");
            stringBuilder.AppendLine("<span class=\"badge badge-warning badge-pill\">" + vmsWarning + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Vms sortie");
            stringBuilder.AppendLine("<span class=\"badge badge-warning badge-pill\">" + vmsSortieWarning + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("ble");
            stringBuilder.AppendLine("<span class=\"badge badge-warning badge-pill\">" + bleWarning + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Zalnorio");
            stringBuilder.AppendLine("<span class=\"badge badge-warning badge-pill\">" + zalnorioWarning + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("FC Sensor");
            stringBuilder.AppendLine("<span class=\"badge badge-warning badge-pill\">" + fcsensorWarning + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("</ul>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("<div class=\"col-12 col-md-4\">");
            stringBuilder.AppendLine("<div class=\"card\">");
            stringBuilder.AppendLine("<h5 class=\"card-header\">Error</h5>");
            stringBuilder.AppendLine("<div class=\"card-body\">");
            stringBuilder.AppendLine("<ul class=\"list-group list-group-flush\">");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Concentrator");
            stringBuilder.AppendLine("<span class=\"badge badge-danger badge-pill\">" + concentratorError + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Sensor");
            stringBuilder.AppendLine("<span class=\"badge badge-danger badge-pill\">" + sensorError + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Vms");
            stringBuilder.AppendLine("<span class=\"badge badge-danger badge-pill\">" + vmsError + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Vms sortie");
            stringBuilder.AppendLine("<span class=\"badge badge-danger badge-pill\">" + vmsSortieError + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("ble");
            stringBuilder.AppendLine("<span class=\"badge badge-danger badge-pill\">" + bleError + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("Zalnorio");
            stringBuilder.AppendLine("<span class=\"badge badge-danger badge-pill\">" + zalnorioError + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("FC Sensor");
            stringBuilder.AppendLine("<span class=\"badge badge-danger badge-pill\">" + fcsensorError + "</span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("</ul>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");


            // Closes the row Build_Header opened for the block of information. The Parking
            // informations pane itself stays open for Build_Table_Tabs.
            stringBuilder.AppendLine("</div>");

        }

        /// <summary>
        /// Adds a second tab strip inside the Parking informations pane, with one tab per device
        /// kind, each showing a version tally. Its four closing divs end its own tab-content,
        /// col-12 and row, and then the nav-description pane left open by Build_Header.
        /// </summary>
        public void Build_Table_Tabs()
        {
            stringBuilder.AppendLine("<!-- TABLE TABS (Concentrator, sensors, vms, ...) -->");
            stringBuilder.AppendLine("<div class=\"row mt-5\" style=\"margin-bottom: 10rem\">");
            stringBuilder.AppendLine("<div class=\"col-12\">");
            stringBuilder.AppendLine("<nav>");
            stringBuilder.AppendLine("<div class=\"nav nav-tabs\" id=\"nav-tab\" role=\"tablist\">");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link active\" id=\"nav-concentrator-desc-tab\" data-toggle=\"tab\" href=\"#nav-concentrator-desc\" role=\"tab\" aria-controls=\"nav-home\"");
            stringBuilder.AppendLine("aria-selected=\"true\">Concentrator</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-sensor-desc-tab\" data-toggle=\"tab\" href=\"#nav-sensor-desc\" role=\"tab\" aria-controls=\"nav-profile\"");
            stringBuilder.AppendLine("aria-selected=\"false\">Sensor</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-vms-desc-tab\" data-toggle=\"tab\" href=\"#nav-vms-desc\" role=\"tab\" aria-controls=\"nav-contact\" aria-selected=\"false\">Vms</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-vms-output-desc-tab\" data-toggle=\"tab\" href=\"#nav-vms-output-desc\" role=\"tab\" aria-controls=\"nav-contact\"");
            stringBuilder.AppendLine("aria-selected=\"false\">Vms sortie</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-ble-desc-tab\" data-toggle=\"tab\" href=\"#nav-ble-desc\" role=\"tab\" aria-controls=\"nav-contact\" aria-selected=\"false\">ble</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-zalnorio-desc-tab\" data-toggle=\"tab\" href=\"#nav-zalnorio-desc\" role=\"tab\" aria-controls=\"nav-contact\"");
            stringBuilder.AppendLine("aria-selected=\"false\">Zalnorio</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-fc-sensor-desc-tab\" data-toggle=\"tab\" href=\"#nav-fc-sensor-desc\" role=\"tab\" aria-controls=\"nav-contact\"");
            stringBuilder.AppendLine("aria-selected=\"false\">FC Sensor</a>");


            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</nav>");
            stringBuilder.AppendLine("<div class=\"tab-content pt-5\" id=\"nav-tabContentSecond\">");

            // The nav strings must match the link ids above. Build_Table_Version builds
            // nav-{nav}-desc and nav-{nav}-desc-tab from them, so "vms-output" pairs with the Vms
            // sortie link. Only the concentrator call passes true, matching the one link marked
            // active.
            Build_Table_Version(true, "concentrator", con);
            Build_Table_Version(false, "sensor", sen);
            Build_Table_Version(false, "vms", vms);
            Build_Table_Version(false, "vms-output", sortie);
            Build_Table_Version(false, "ble", ble);
            Build_Table_Version(false, "zalnorio", zalnorio);
            Build_Table_Version(false, "fc-sensor", fcsen);

            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
        }

        /// <summary>
        /// Emits one pane holding a two-column table: each distinct version found in column 1 of
        /// dgv, and how many rows carry it. Rows whose column 1 is null, or holds the text NULL,
        /// are left out.
        /// </summary>
        public void Build_Table_Version(bool showActive, String nav, DataGridView dgv)
        {
            // showActive adds Bootstrap's show and active classes, which make this pane the
            // visible one in its tab strip when the page opens.
            String isActive = "";
            if (showActive)
            {
                isActive = " show active";
            }

            stringBuilder.AppendLine("<div class=\"tab-pane fade" + isActive + "\" id=\"nav-" + nav + "-desc\" role=\"tabpanel\" aria-labelledby=\"nav-" + nav + "-desc-tab\">");

            stringBuilder.AppendLine("<table class=\"table table-striped table-bordered\">");
            stringBuilder.AppendLine("<thead>");
            stringBuilder.AppendLine("<tr>");
            stringBuilder.AppendLine("<th>Version</th>");
            stringBuilder.AppendLine("<th>Total</th>");
            stringBuilder.AppendLine("</tr>");
            stringBuilder.AppendLine("</thead>");
            stringBuilder.AppendLine("<tbody>");
                                                        // Distinct compares the text of each value, so any
                                                        // two cells whose values print alike land in one
                                                        // entry. Example: column 1 values 1.2, 1.2, 1.3,
                                                        // null and NULL give the versions 1.2 and 1.3.
                                                        List<String> versions = dgv.Rows.Cast<DataGridViewRow>()
                                                                .Where(x => x.Cells[1].Value != null)
                                                                .Where(x => x.Cells[1].Value.ToString() != "NULL")
                                                                .Select(x => x.Cells[1].Value.ToString())
                                                                .Distinct().ToList();

                                                        foreach (String ver in versions)
                                                        {
                                                            // The grid is scanned again for each version, so the
                                                            // work grows with versions times rows. Continuing
                                                            // the example, 1.2 counts 2 and 1.3 counts 1. The
                                                            // NULL row never reaches this count because NULL is
                                                            // not in the list.
                                                            int versionCount = dgv.Rows.Cast<DataGridViewRow>()
                                                                                                .Where(r => r != null && r.Cells[1] != null && r.Cells[1].Value != null && r.Cells[1].Value.ToString() == ver)
                                                                                                .Count();




                                                            stringBuilder.AppendLine("<tr>");
                                                            stringBuilder.AppendLine("<td class=\"\">" + ver + "</td>");
                                                            stringBuilder.AppendLine("<td class=\"\">" + versionCount + "</td>");
                                                            stringBuilder.AppendLine("</tr>");
                                                        }
                                                        

            stringBuilder.AppendLine("</tbody>");
            stringBuilder.AppendLine("</table>");
            stringBuilder.AppendLine("</div>");

        }

        /// <summary>
        /// Builds the Full log pane, a child of the first tab-content, with its own strip of seven
        /// device tabs. Each tab holds every row of one grid. The sensor and FC sensor tabs get
        /// three extra calibration columns when the parking's matching flag is set.
        /// </summary>
        public void Build_Full_Log()
        {
            stringBuilder.AppendLine("<div class=\"container tab-pane fade show\" id=\"nav-full-log\" role=\"tabpanel\" aria-labelledby=\"nav-full-log-tab\">");
            stringBuilder.AppendLine("<nav>");
            stringBuilder.AppendLine("<div class=\"nav nav-tabs\" id=\"nav-tab\" role=\"tablist\">");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link active\" id=\"nav-concentrator-tab\" data-toggle=\"tab\" href=\"#nav-concentrator\" role=\"tab\" aria-controls=\"nav-home\"");
            stringBuilder.AppendLine("aria-selected=\"true\">Concentrator</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-sensor-tab\" data-toggle=\"tab\" href=\"#nav-sensor\" role=\"tab\" aria-controls=\"nav-profile\"");
            stringBuilder.AppendLine("aria-selected=\"false\">Sensor</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-vms-tab\" data-toggle=\"tab\" href=\"#nav-vms\" role=\"tab\" aria-controls=\"nav-contact\" aria-selected=\"false\">Vms</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-vms-output-tab\" data-toggle=\"tab\" href=\"#nav-vms-output\" role=\"tab\" aria-controls=\"nav-contact\"");
            stringBuilder.AppendLine("aria-selected=\"false\">Vms sortie</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-ble-tab\" data-toggle=\"tab\" href=\"#nav-ble\" role=\"tab\" aria-controls=\"nav-contact\" aria-selected=\"false\">ble</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-zalnorio-tab\" data-toggle=\"tab\" href=\"#nav-zalnorio\" role=\"tab\" aria-controls=\"nav-contact\"");
            stringBuilder.AppendLine("aria-selected=\"false\">Zalnorio</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-fc-sensor-tab\" data-toggle=\"tab\" href=\"#nav-fc-sensor\" role=\"tab\" aria-controls=\"nav-contact\"");
            stringBuilder.AppendLine("aria-selected=\"false\">FC Sensor</a>");


            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</nav>");
            stringBuilder.AppendLine("<div class=\"tab-content pt-5\" id=\"nav-tabContentSecond\">");


            // Panes here use the ids nav-{nav} and nav-{nav}-tab, matching the links above. The
            // concentrator call is the only one passing true, in step with the single active link.
            Build_Full_Log_Table(true, "concentrator", con, false);
            Build_Full_Log_Table(false, "sensor", sen, element.sensorCalibration);
            Build_Full_Log_Table(false, "vms", vms, false);
            Build_Full_Log_Table(false, "vms-output", sortie, false);
            Build_Full_Log_Table(false, "ble", ble, false);
            Build_Full_Log_Table(false, "zalnorio", zalnorio, false);
            Build_Full_Log_Table(false, "fc-sensor", fcsen, element.fcsensorCalibration);


            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
        }

        /// <summary>
        /// Writes one table row per grid row, numbering rows from 1 in the ID column, then copies
        /// the cells in column order. A cell whose style background is red gets bg-danger and one
        /// that is orange gets bg-warning; any other colour gives no class.
        /// </summary>
        public void Build_Full_Log_Table(bool showActive, String nav, DataGridView dgv, bool hasCalib)
        {
            String isActive = "";
            if (showActive)
            {
                isActive = " show active";
            }
            stringBuilder.AppendLine("<div class=\"tab-pane fade" + isActive + "\" id=\"nav-" + nav + "\" role=\"tabpanel\" aria-labelledby=\"nav-" + nav + "-tab\">");
            stringBuilder.AppendLine("<table class=\"table table-striped table-bordered\">");
            stringBuilder.AppendLine("<thead>");
            stringBuilder.AppendLine("<tr>");
            stringBuilder.AppendLine("<th>ID</th>");
            stringBuilder.AppendLine("<th>Address</th>");
            stringBuilder.AppendLine("<th>Version</th>");
            stringBuilder.AppendLine("<th>Error (%)</th>");
            stringBuilder.AppendLine("<th>Packet Lose</th>");
            // The three extra headers line up with grid columns 4, 5 and 6. The cell loop below
            // includes those columns only when hasCalib is true, so header and row widths stay
            // equal.
            if (hasCalib)
            {
                stringBuilder.AppendLine("<th>Calibration (cm)</th>");
                stringBuilder.AppendLine("<th>Calibration Power</th>");
                stringBuilder.AppendLine("<th>Small</th>");
            }
            stringBuilder.AppendLine("</tr>");
            stringBuilder.AppendLine("</thead>");
            stringBuilder.AppendLine("<tbody>");

            

            // count numbers only the rows actually written, so a skipped placeholder row leaves no
            // gap. A grid with 3 data rows gives IDs 1, 2 and 3.
            int count = 0;

            // Every grid row is walked, except the new-row placeholder when the grid allows
            // adding rows.
            foreach (DataGridViewRow dgvrow in dgv.Rows)
            {
                if (dgvrow.IsNewRow) continue;
                count++;
                stringBuilder.AppendLine("<tr>");
                stringBuilder.AppendLine("<td class=\"\">"+count.ToString()+"</td>");

                foreach (DataGridViewCell cell in dgvrow.Cells)
                {
                    // One td for each header column, the calibration ones only with hasCalib; a
                    // null cell gives an empty td, so every row is as long as the header.
                    if (cell.ColumnIndex < (hasCalib ? 7 : 4))
                    {
                        String color = "";
                        // The colour comes from the cell's own Style, not the merged inherited
                        // style. A colour set only at row or column level therefore does not reach
                        // the report. Color equality in System.Drawing also compares how the
                        // colour was made, so only the named Red and Orange match, not the same
                        // shade built from numbers.
                        if (cell.Style.BackColor == Color.Red)
                        {
                            color = "bg-danger";
                        }
                        else if (cell.Style.BackColor == Color.Orange)
                        {
                            color = "bg-warning";
                        }
                        stringBuilder.AppendLine("<td class=\"" + color + "\">" + cell.Value + "</td>");
                    }
                }
                stringBuilder.AppendLine("</tr>");

            }
            stringBuilder.AppendLine("</tbody>");
            stringBuilder.AppendLine("</table>");
            stringBuilder.AppendLine("</div>");
        }


        /// <summary>
        /// Builds the Error log pane with the same seven-tab layout as the full log. Each table
        /// lists only the grid rows that carry a red or orange cell.
        /// </summary>
        public void Build_Error_Log()
        {

            stringBuilder.AppendLine("<div class=\"container tab-pane fade show\" id=\"nav-error-log\" role=\"tabpanel\" aria-labelledby=\"nav-error-log-tab\">");
            stringBuilder.AppendLine("<nav>");
            stringBuilder.AppendLine("<div class=\"nav nav-tabs\" id=\"nav-tab\" role=\"tablist\">");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link active\" id=\"nav-concentrator-error-tab\" data-toggle=\"tab\" href=\"#nav-concentrator-error\" role=\"tab\" aria-controls=\"nav-home\"");
            stringBuilder.AppendLine("aria-selected=\"true\">Concentrator</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-sensor-error-tab\" data-toggle=\"tab\" href=\"#nav-sensor-error\" role=\"tab\" aria-controls=\"nav-profile\"");
            stringBuilder.AppendLine("aria-selected=\"false\">Sensor</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-vms-error-tab\" data-toggle=\"tab\" href=\"#nav-vms-error\" role=\"tab\" aria-controls=\"nav-contact\" aria-selected=\"false\">Vms</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-vms-output-error-tab\" data-toggle=\"tab\" href=\"#nav-vms-output-error\" role=\"tab\" aria-controls=\"nav-contact\"");
            stringBuilder.AppendLine("aria-selected=\"false\">Vms sortie</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-ble-error-tab\" data-toggle=\"tab\" href=\"#nav-ble-error\" role=\"tab\" aria-controls=\"nav-contact\" aria-selected=\"false\">ble</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-zalnorio-error-tab\" data-toggle=\"tab\" href=\"#nav-zalnorio-error\" role=\"tab\" aria-controls=\"nav-contact\"");
            stringBuilder.AppendLine("aria-selected=\"false\">Zalnorio</a>");
            stringBuilder.AppendLine("<a class=\"nav-item nav-link\" id=\"nav-fc-sensor-error-tab\" data-toggle=\"tab\" href=\"#nav-fc-sensor-error\" role=\"tab\" aria-controls=\"nav-contact\"");
            stringBuilder.AppendLine("aria-selected=\"false\">FC Sensor</a>");


            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</nav>");
            stringBuilder.AppendLine("<div class=\"tab-content pt-5\" id=\"nav-tabContentError\">");


            // Ids follow nav-{nav}-error and nav-{nav}-error-tab, so the nav strings must match
            // the links above, as in the other two tab strips.
            Build_Error_Log_Table(true, "concentrator", con, false);
            Build_Error_Log_Table(false, "sensor", sen, element.sensorCalibration);
            Build_Error_Log_Table(false, "vms", vms, false);
            Build_Error_Log_Table(false, "vms-output", sortie, false);
            Build_Error_Log_Table(false, "ble", ble, false);
            Build_Error_Log_Table(false, "zalnorio", zalnorio, false);
            Build_Error_Log_Table(false, "fc-sensor", fcsen, element.fcsensorCalibration);


            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
        }


        /// <summary>
        /// Differs from Build_Full_Log_Table only in its row filter. Kept rows are numbered from 1
        /// in the order they appear, so IDs here need not match the full log: a grid whose rows 2
        /// and 5 are coloured lists them as 1 and 2.
        /// </summary>
        public void Build_Error_Log_Table(bool showActive, String nav, DataGridView dgv, bool hasCalib)
        {
            String isActive = "";
            if (showActive)
            {
                isActive = " show active";
            }
            stringBuilder.AppendLine("<div class=\"tab-pane fade" + isActive + "\" id=\"nav-" + nav + "-error\" role=\"tabpanel\" aria-labelledby=\"nav-" + nav + "-error-tab\">");
            stringBuilder.AppendLine("<table class=\"table table-striped table-bordered\">");
            stringBuilder.AppendLine("<thead>");
            stringBuilder.AppendLine("<tr>");
            stringBuilder.AppendLine("<th>ID</th>");
            stringBuilder.AppendLine("<th>Address</th>");
            stringBuilder.AppendLine("<th>Version</th>");
            stringBuilder.AppendLine("<th>Error (%)</th>");
            stringBuilder.AppendLine("<th>Packet Lose</th>");
            if (hasCalib)
            {
                stringBuilder.AppendLine("<th>Calibration (cm)</th>");
                stringBuilder.AppendLine("<th>Calibration Power</th>");
                stringBuilder.AppendLine("<th>Small</th>");
            }

            stringBuilder.AppendLine("</tr>");
            stringBuilder.AppendLine("</thead>");
            stringBuilder.AppendLine("<tbody>");

            int count = 0;

            foreach (DataGridViewRow dgvrow in dgv.Rows)
            {
                // A coloured cell qualifies its row even when that cell's value is null. A grid
                // row with no coloured cell never appears here.
                if (dgvrow.Cells.Cast<DataGridViewCell>().Where(x => x.Style.BackColor == Color.Red || x.Style.BackColor == Color.Orange).Count() != 0)
                {
                    count++;
                    stringBuilder.AppendLine("<tr>");
                    stringBuilder.AppendLine("<td class=\"\">" + count.ToString() + "</td>");

                    foreach (DataGridViewCell cell in dgvrow.Cells)
                    {
                        // The same column cut as in the full log applies. A row can qualify
                        // through a coloured column that is not printed, and then shows no
                        // coloured cell in this table.
                        if (cell.ColumnIndex < (hasCalib ? 7 : 4))
                        {
                            String color = "";
                            if (cell.Style.BackColor == Color.Red)
                            {
                                color = "bg-danger";
                            }
                            else if (cell.Style.BackColor == Color.Orange)
                            {
                                color = "bg-warning";
                            }
                            stringBuilder.AppendLine("<td class=\"" + color + "\">" + cell.Value + "</td>");

                        }
                    }
                    stringBuilder.AppendLine("</tr>");
                }
            }
            stringBuilder.AppendLine("</tbody>");
            stringBuilder.AppendLine("</table>");
            stringBuilder.AppendLine("</div>");
        }



        /// <summary>
        /// Builds the Map pane: one hidden image per plane, an information panel, a clickable level
        /// list and a canvas. The canvas and images are wired up only by the script that
        /// Build_MapScript adds in the footer.
        /// </summary>
        public void Build_Map()
        {

            stringBuilder.AppendLine("<div class=\"tab-pane fade show\" id=\"nav-map\" role=\"tabpanel\" aria-labelledby=\"nav-map-tab\">");
            stringBuilder.AppendLine("<div class=\"container-fluid mb-5\">");



            foreach (Planes plan in element.planes)
            {
                // The img id level{id} is the one setPlanLevel looks up in the page script. The
                // src resolves to planes/planes_{id}.png relative to output.html, that is, the
                // planes folder under the directory Save writes to.
                stringBuilder.AppendLine("<img id=\"level" + plan.id + "\" src=\"planes/planes_" + plan.id + ".png\" style=\"display: none\">");

            }

            // The panel is absolutely positioned at the right edge and starts hidden. Its value
            // spans carry class names only and are left empty here for page script to fill.
            stringBuilder.AppendLine("<div id=\"\" style=\"position: absolute;right:0;margin-right:30px;width: 300px;\">");
            stringBuilder.AppendLine("<div id=\"displayInfo\" style=\"border: 1px solid #4BC0EB; background-color: #333; display:none;\">");
            stringBuilder.AppendLine("<div class=\"p-2 m-0 \" style=\"background-color: #4BC0EB;color: white;\">");
            stringBuilder.AppendLine("<h4 class=\"p-0 m-0\">Information</h4>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("<div class=\"row\">");
            stringBuilder.AppendLine("<div class=\"col-12\">");
            stringBuilder.AppendLine("<ul class=\"list-group-flush p-0 m-0\">");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("<span class=\"badge badge-info badge-pill\">Is valrotor</span>");
            stringBuilder.AppendLine("<span class=\"isvalrotor\"></span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center\">");
            stringBuilder.AppendLine("<span class=\"badge badge-info badge-pill\">Address</span>");
            stringBuilder.AppendLine("<span class=\"address\"></span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center isValrotorShow\">");
            stringBuilder.AppendLine("<span class=\"badge badge-info badge-pill\">Version</span>");
            stringBuilder.AppendLine("<span class=\"version\"></span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center isValrotorShow\">");
            stringBuilder.AppendLine("<span class=\"badge badge-info badge-pill\">Packet loose</span>");
            stringBuilder.AppendLine("<span class=\"packetLoss\"></span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("<li class=\"list-group-item d-flex justify-content-between align-items-center isValrotorShowCalibration\">");
            stringBuilder.AppendLine("<span class=\"badge badge-info badge-pill\">Calibration</span>");
            stringBuilder.AppendLine("<span class=\"calibration\"></span>");
            stringBuilder.AppendLine("</li>");
            stringBuilder.AppendLine("</ul>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("<div class=\"row mt-3\">");
            stringBuilder.AppendLine("<div class=\"col-12\">");
            stringBuilder.AppendLine("<ul id=\"levelMenu\" class=\"list-group\">");

            // Only the first plane's item gets the active class, because active is emptied after
            // the first pass. With plane ids 1, 2 and 3, only the item for 1 is highlighted; with
            // no planes the list is empty.
            string active = "active";
            foreach (Planes plan in element.planes)
            {
                stringBuilder.AppendLine("<li data-id=\"" + plan.id + "\" class=\"list-group-item " + active + "\">" + plan.name + "</li>");
                active = string.Empty;
            }

            stringBuilder.AppendLine("</ul>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            // The page script finds this canvas by tag as the first canvas in the document, so no
            // other canvas may come before it.
            stringBuilder.AppendLine("<canvas class=\"\" style=\"background-color: #ffffff;display:block; margin-top: 50px; max-width:100%; height: auto;\" onmousemove=\"canvasMouseMove(event)\" onmousedown=\"canvasMouseDown(event)\"></canvas>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            

        }

        /// <summary>
        /// The four closing divs pair with the tab-content, col-12, row and container-fluid still
        /// open from Build_Header, so every section emitted in between must be balanced. Scripts
        /// come after all markup so that selectors such as #levelMenu li find their elements when
        /// they run.
        /// </summary>
        public void Build_Footer(String path)
        {
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");
            stringBuilder.AppendLine("</div>");

            Build_ReportScript();
            Build_MapScript(path);

            stringBuilder.AppendLine("</body>");
            stringBuilder.AppendLine("</html>");
        }

        /// <summary>
        /// Loads jQuery before popper, Bootstrap and the DataTables and bootstrap-select plugins
        /// that attach to it. It then turns every table in the page into a searchable DataTable.
        /// </summary>
        public void Build_ReportScript()
        {
            stringBuilder.AppendLine("<script src=\"./ressources/script/jquery-3.3.1.min.js\"></script>");
            stringBuilder.AppendLine("<script src=\"./ressources/script/popper.min.js\"></script>");
            stringBuilder.AppendLine("<script src=\"./ressources/script/bootstrap.min.js\"></script>");


            stringBuilder.AppendLine("<script src=\"./ressources/script/jquery.dataTables.min.js\"></script>");
            stringBuilder.AppendLine("<script src=\"./ressources/script/dataTables.bootstrap4.min.js\"></script>");
            stringBuilder.AppendLine("<script src=\"./ressources/script/bootstrap-select.min.js\"></script>");
            stringBuilder.AppendLine("<script>");
            stringBuilder.AppendLine("$(document).ready(function () {");
            stringBuilder.AppendLine("$('table').DataTable({");
            stringBuilder.AppendLine("\"bFilter\": true,");
            stringBuilder.AppendLine("\"language\": {\"emptyTable\": \"No selected element detected on the parking\"},");
            stringBuilder.AppendLine("initComplete: function () {");
            // Column 1 of each HTML table holds the address, because column 0 is the generated ID.
            // The script takes each distinct address, keeps the part before its last colon, and
            // offers the distinct prefixes in a select. Choosing one filters the column with a
            // regular expression anchored at the start, with smart search off.
            stringBuilder.AppendLine("this.api().columns([1]).every(function () {");
            stringBuilder.AppendLine("var column = this;");
            stringBuilder.AppendLine("var filterElem = $(this.table().container()).parent().find(\"#concentrator-filter\");");
            stringBuilder.AppendLine("var select = $('<select class=\"selectpicker\"><option value=\"\"></option></select>')");
            stringBuilder.AppendLine(".appendTo(filterElem)");
            stringBuilder.AppendLine(".on('change', function () {");
            stringBuilder.AppendLine("var val = $.fn.dataTable.util.escapeRegex(");
            stringBuilder.AppendLine("$(this).val()");
            stringBuilder.AppendLine(");");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("column");
            stringBuilder.AppendLine(".search(val ? '^' + val : '', true, false)");
            stringBuilder.AppendLine(".draw();");
            stringBuilder.AppendLine("});");
            stringBuilder.AppendLine("var uniqueConcentrator = [];");
            stringBuilder.AppendLine("var concentrator = \"\";");
            stringBuilder.AppendLine("column.data().unique().sort().each(function (d, j) {");
            // The greedy pattern runs to the last colon that still has text and another colon
            // before it, and slice then drops that final colon. For example, a:b:c gives a:b, and
            // a:b:c:d gives a:b:c.
            stringBuilder.AppendLine("var regex = /.+:.+:/gm;");
            stringBuilder.AppendLine("while ((m = regex.exec(d)) !== null) {");
            stringBuilder.AppendLine("// This is necessary to avoid infinite loops with zero-width matches");
            stringBuilder.AppendLine("if (m.index === regex.lastIndex) {");
            stringBuilder.AppendLine("regex.lastIndex++;");
            stringBuilder.AppendLine("}");
            stringBuilder.AppendLine("// The result can be accessed through the `m`-variable.");
            stringBuilder.AppendLine("m.forEach((match, groupIndex) => {");
            stringBuilder.AppendLine("concentrator = match.slice(0, -1);");
            stringBuilder.AppendLine("});");
            stringBuilder.AppendLine("}");
            stringBuilder.AppendLine("if ($.inArray(concentrator, uniqueConcentrator) === -1) {");
            stringBuilder.AppendLine("select.append('<option value=\"' + concentrator + '\">' + concentrator + '</option>')");
            stringBuilder.AppendLine("uniqueConcentrator.push(concentrator);");
            stringBuilder.AppendLine("}");
            stringBuilder.AppendLine("});");
            stringBuilder.AppendLine("});");
            stringBuilder.AppendLine("$(\".selectpicker\").selectpicker({");
            stringBuilder.AppendLine("liveSearch: true");
            stringBuilder.AppendLine("});");
            stringBuilder.AppendLine("},");
            stringBuilder.AppendLine("});");
            stringBuilder.AppendLine("});");
            stringBuilder.AppendLine("</script>");

        }

        /// <summary>
        /// Emits the page script for the map. It defines global state and setters inside
        /// window.onload and embeds three JSON files from path/planes as JavaScript literals, so
        /// path is expected to be the report folder that holds the planes data.
        /// </summary>
        public void Build_MapScript(String path)
        {


            stringBuilder.AppendLine("<script src=\"./ressources/script/planeCanvas-report.js\"></script>");
            stringBuilder.AppendLine("<script>");
            stringBuilder.AppendLine("");
            // The click handler is bound when the script runs, after the list markup already
            // exists. It passes the item's data-id, the plane id written by Build_Map, to
            // setPlanLevel, which exists only once window.onload has run.
            stringBuilder.AppendLine("$('#levelMenu li').on('click', function() {");
            stringBuilder.AppendLine("var level = $(this).data('id');");
            stringBuilder.AppendLine("$('#levelMenu li').each(function(index) {");
            stringBuilder.AppendLine("$(this).removeClass('active');");
            stringBuilder.AppendLine("});");
            stringBuilder.AppendLine("$(this).addClass('active');");
            stringBuilder.AppendLine("console.log(level);");
            stringBuilder.AppendLine("setPlanLevel(level);");
            stringBuilder.AppendLine("});");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("window.onload = function () {");
            // The file's text goes on the line after sensors = and a lone semicolon follows it, so
            // the file must hold a single JavaScript expression such as a JSON array or object.
            // When the file does not exist, the literal null takes its place.
            stringBuilder.AppendLine("sensors =");

            if (File.Exists(path + "/planes/sensors.json")){
                stringBuilder.AppendLine(File.ReadAllText(path + "/planes/sensors.json"));
            }
            else {
                stringBuilder.AppendLine("null");
            }
            stringBuilder.AppendLine(";");

            // vmses and vmsAssignation follow the same pattern with vms.json and
            // vmsassignation.json, each falling back to null.
            stringBuilder.AppendLine("vmses =");
            if(File.Exists(path + "/planes/vms.json")){
                stringBuilder.AppendLine(File.ReadAllText(path + "/planes/vms.json"));
            }
            else {
                stringBuilder.AppendLine("null");
            }
            stringBuilder.AppendLine(";");

            stringBuilder.AppendLine("vmsAssignation =");
            if(File.Exists(path + "/planes/vmsassignation.json")){
                stringBuilder.AppendLine(File.ReadAllText(path + "/planes/vmsassignation.json"));
            }
            else {
                stringBuilder.AppendLine("null");
            }
            stringBuilder.AppendLine(";");
            
            // These names are assigned without var, so in this non-strict script they become
            // properties of window, where other scripts on the page can read them.
            stringBuilder.AppendLine("errors = null;");
            stringBuilder.AppendLine("planPosX = 0;");
            stringBuilder.AppendLine("planPosY = 0;");
            stringBuilder.AppendLine("planLevel = 0;");
            // Append rather than AppendLine keeps all scales on one line, each followed by a
            // comma. JavaScript ignores the trailing comma, so scales 1.5 and 2 give [1.5,2,] with
            // two elements. Replace turns a decimal comma from the current culture into a dot.
            stringBuilder.AppendLine("scaleArray = [");
            foreach (Planes plan in element.planes)
            {
                stringBuilder.Append(plan.scale.ToString().Replace(',', '.')+",");
            }


            stringBuilder.AppendLine("];");
            // planLevel starts at 0, so the first scale and the image with id level0 are used
            // until a level is clicked. scaleArray is in element.planes order, while setPlanLevel
            // indexes it with the clicked plane's id.
            stringBuilder.AppendLine("planScale = scaleArray[planLevel];");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("window.setPlanScale = function(val) {");
            stringBuilder.AppendLine("planScale = val;");
            stringBuilder.AppendLine("draw();");
            stringBuilder.AppendLine("}");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("window.setPlanLevel = function(val) {");
            stringBuilder.AppendLine("planLevel = val;");
            stringBuilder.AppendLine("img = document.getElementById(\"level\" + planLevel);");
            stringBuilder.AppendLine("planScale = scaleArray[planLevel];");
            stringBuilder.AppendLine("draw();");
            stringBuilder.AppendLine("}");
            stringBuilder.AppendLine("");
            // The first canvas in the page is exposed as both c and canvas, and its 2D context as
            // both ctx and context, so other scripts can use either name.
            stringBuilder.AppendLine("c = document.getElementsByTagName(\"canvas\")[0];");
            stringBuilder.AppendLine("canvas = c;");
            stringBuilder.AppendLine("ctx = c.getContext(\"2d\");");
            stringBuilder.AppendLine("context = ctx;");
            stringBuilder.AppendLine("img = document.getElementById(\"level\" + planLevel);");
            stringBuilder.AppendLine("// c.width = img.width;");
            stringBuilder.AppendLine("// c.height = img.height;");
            stringBuilder.AppendLine("// ctx.scale(2,2);");
            // The canvas drawing size is set once, at load, to the viewport's client width and
            // height.
            stringBuilder.AppendLine("var dimension = [document.documentElement.clientWidth, document.documentElement.clientHeight];");
            stringBuilder.AppendLine("c.width = dimension[0];");
            stringBuilder.AppendLine("c.height = dimension[1];");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("for (var i in sensors) {");
            stringBuilder.AppendLine("var sensor = sensors[i];");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("//   var error = findError(sensor.address);");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("//   sensor.error = error;");
            stringBuilder.AppendLine("}");
            stringBuilder.AppendLine("");
            // redraw is called only after the data globals, canvas, context, image and scale are
            // set, so the first drawing uses level 0.
            stringBuilder.AppendLine("window.redraw();");
            stringBuilder.AppendLine("");
            // Wheel events go to trackWheel; mousemove, mousedown, mouseup and mouseout all share
            // the handler move.
            stringBuilder.AppendLine("c.addEventListener(\"wheel\", trackWheel);");
            stringBuilder.AppendLine("c.addEventListener(\"mousemove\", move)");
            stringBuilder.AppendLine("c.addEventListener(\"mousedown\", move)");
            stringBuilder.AppendLine("c.addEventListener(\"mouseup\", move)");
            stringBuilder.AppendLine("c.addEventListener(\"mouseout\", move) // to stop mouse button locking up ");
            stringBuilder.AppendLine("}");
            stringBuilder.AppendLine("</script>");

        }

        /// <summary>
        /// Calls the builders in document order. Each relies on the divs the previous ones left
        /// open, so reordering or skipping one produces unbalanced markup. path is used only by the
        /// footer, to find the planes JSON files.
        /// </summary>
        public void GenerateHtml(String path)
        {
            Build_Header();
            Build_Presentation_Card();
            Build_Table_Tabs();
            Build_Full_Log();
            Build_Error_Log();
            Build_Map();
            Build_Footer(path);
        }

        /// <summary>
        /// Builds the page first, so the planes JSON under path is read before anything is written.
        /// It then creates the asset folders and writes output.html and the ten assets, replacing
        /// any files of the same name.
        /// </summary>
        public void Save(string path)
        {
            GenerateHtml(path);

            // CreateDirectory does nothing when the folder already exists, so repeated saves into
            // one folder succeed.
            Directory.CreateDirectory(path + @"/ressources");
            Directory.CreateDirectory(path + @"/ressources/css");
            Directory.CreateDirectory(path + @"/ressources/script");
            // Each entry is the target under path and, prefixed with a dot, the source relative to
            // the current directory. These are the files that the page's link and script tags load
            // by the same relative paths.
            String[] script = {
                @"/ressources/css/bootstrap.min.css",
                @"/ressources/css/dataTables.bootstrap4.min.css",
                @"/ressources/css/bootstrap-select.min.css",
                @"/ressources/script/bootstrap-select.min.js",
                @"/ressources/script/bootstrap.min.js",
                @"/ressources/script/planeCanvas-report.js",
                @"/ressources/script/dataTables.bootstrap4.min.js",
                @"/ressources/script/jquery.dataTables.min.js",
                @"/ressources/script/jquery-3.3.1.min.js",
                @"/ressources/script/popper.min.js",
            };


            // FileMode.Create truncates any existing output.html. The StreamWriter writes UTF-8
            // with a byte order mark, matching the charset meta tag, and WriteLine adds one
            // newline after the page. Disposing the writer flushes and closes the stream.
            using (FileStream fs = new FileStream(path + @"/output.html", FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                {
                    sw.WriteLine(stringBuilder.ToString());
                }
            }

            // Assets are copied as text reads and writes, not as a byte copy. If a source file
            // does not exist, ReadAllText throws after the target has already been created empty.
            foreach (String file in script)
            {
                using (FileStream fs = new FileStream(path + file, FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                    {
                        // Each asset is read from the same relative path under the process's
                        // current directory, for example "./ressources/css/bootstrap.min.css". The
                        // file must exist there when Save runs, and it is rewritten as UTF-8 text
                        // under the report folder.
                        String curDir = "." + file;
                        sw.WriteLine(File.ReadAllText(curDir));
                    }
                }
            }
        }
    }
}
