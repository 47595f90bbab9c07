/*
 * Reads a page's markup from disk, pulls the IDs and inner text of known input controls and
 * buttons out of it with regular expressions, and keeps the results as per-activity parameter and
 * button lists. Setting FilePath drives everything: it stores the path, empties DynamicProperties,
 * ParameterBindings and ActionButtons, then calls ReadFile. ReadFile hands each matched tag to
 * GetTextBoxProperties or GetAutoCompleteProperties and adds one Parameter for each name it has
 * not seen before. The constructor fills these dependency properties with fresh instances, so no
 * two activities share a list. GetParameterPropertyDescriptors and GetPropertyType then answer
 * questions about those parameters by name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using System.Workflow.Activities;

using MIBERA.Workflow.Configuration;
using MIBERA.Workflow.WorkflowDocument;
using MIBERA.Workflow.Activities;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text.RegularExpressions;

namespace MIBERA.Workflow.Activities
{
    /// <summary>
    /// No Execute override is declared, so running the activity falls back to the base Activity
    /// behaviour; what it contributes is the page-derived property data it carries.
    /// </summary>
    [Designer(typeof(ImportPageActivityDesigner), typeof(IDesigner)),
    ActivityValidator(typeof(ImportPageActivityValidator)),
    ToolboxBitmap(typeof(ImportPageActivity), "ToolboxResources.ImportPageActivity.bmp")]
    [DesignerSerializer(typeof(ListSerializer), typeof(WorkflowMarkupSerializer))]
    public class ImportPageActivity : Activity
    {

        #region DependencyProperty
        /// <summary>
        /// Writing through FilePathProperty directly with SetValue stores the path without the
        /// clearing and rescanning that the FilePath setter performs.
        /// </summary>
        public static DependencyProperty FilePathProperty = System.Workflow.ComponentModel.DependencyProperty.Register("FilePath", typeof(System.String), typeof(ImportPageActivity));
        /// <summary>
        /// Holds the ID of the chosen button from ActionButtons; ReadFile sets it to btnSubmit when
        /// the page has a button with that ID.
        /// </summary>
        public static DependencyProperty ActionButtonProperty = System.Workflow.ComponentModel.DependencyProperty.Register("ActionButton", typeof(System.String), typeof(ImportPageActivity));

        /// <summary>
        /// Registered without a default, so the value is null until the constructor assigns a list;
        /// without that list the Clear in the FilePath setter and the Exists/Add calls in ReadFile
        /// would throw NullReferenceException.
        /// </summary>
        public static DependencyProperty DynamicPropertiesProperty =
            DependencyProperty.Register("DynamicProperties", typeof(List<Parameter>), typeof(ImportPageActivity));

        /// <summary>
        /// Each instance keeps the button list of its own page: a new instance or a FilePath
        /// change leaves the other instances' choices alone. It is read again from the page, not
        /// written to markup.
        /// </summary>
        public static DependencyProperty ActionButtonsProperty =
            DependencyProperty.Register("ActionButtons", typeof(List<Parameter>), typeof(ImportPageActivity));
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<Parameter> ActionButtons
        {
            get { return (List<Parameter>)GetValue(ActionButtonsProperty); }
            set { SetValue(ActionButtonsProperty, value); }
        }


        /// <summary>
        /// A read-only metadata property: the constructor sets its value once through
        /// SetReadOnlyPropertyValue, and the collection instance is then changed in place. Content
        /// visibility makes the serializer write the bindings it holds rather than the collection
        /// object itself.
        /// </summary>
        public static readonly DependencyProperty ParameterBindingsProperty = DependencyProperty.Register("ParameterBindings",
                                                                                                           typeof(WorkflowParameterBindingCollection),
                                                                                                           typeof(ImportPageActivity),
                                                                                                           new PropertyMetadata(DependencyPropertyOptions.Metadata | DependencyPropertyOptions.ReadOnly
                                                                                                               , new Attribute[] {new BrowsableAttribute(false),
                                                                                                                   new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)}));

        #endregion

        #region Constructor(s)
        /// <summary>
        /// InitializeComponent only names the activity. The three collections are created here so
        /// that every getter used by FilePath and ReadFile returns a non-null object owned by this
        /// instance.
        /// </summary>
        public ImportPageActivity()
        {
            InitializeComponent();
            DynamicProperties = new List<Parameter>();
            ActionButtons = new List<Parameter>();
            // Passing this makes the activity the owner of its binding collection.
            SetReadOnlyPropertyValue(ParameterBindingsProperty, new WorkflowParameterBindingCollection(this));
        }

        /// <summary>
        /// Sets only the default Name; no other state is touched.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "ImportPageActivity";
        }
        #endregion

        #region Properties
        /// <summary>
        /// Required by validation and edited through DriveEditor. ReadFile opens the value with
        /// StreamReader, so a relative path resolves against the process's current directory.
        /// </summary>
        [Category("Extract Pages")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("FilePath")]
        [Browsable(true)]
        [Editor(typeof(DriveEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue("False")]
        [ValidationOption(ValidationOption.Required)]
        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set
            {
                // The path is stored before the scan, so it is kept even when ReadFile cannot open
                // or parse the file.
                this.SetValue(FilePathProperty, value);
                // Clearing first makes each assignment a full replacement: parameters and buttons
                // from the previous page do not survive, and bindings are dropped along with them.
                // ActionButton is not cleared here, so it keeps its old value unless the new page
                // has a btnSubmit.
                DynamicProperties.Clear();
                ParameterBindings.Clear();
                ActionButtons.Clear();
                // Every assignment, even of the same path, rescans the file from scratch.
                ReadFile(value);
            }
        }
        /// <summary>
        /// Uses ActionButtonConverter as its type converter; what is stored is a plain button ID
        /// string such as btnSubmit.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [TypeConverter(typeof(ActionButtonConverter))]
        [Category("Extract Pages")]
        [DefaultValue("False")]
        [ValidationOption(ValidationOption.Required)]
        [Description("ActionButton")]
        public string ActionButton
        {
            get { return (string)GetValue(ActionButtonProperty); }
            set { this.SetValue(ActionButtonProperty, value); }
        }
        /// <summary>
        /// Scans the whole file text once per pattern, in a fixed order, and appends to
        /// DynamicProperties and ActionButtons without clearing them, so a caller other than
        /// FilePath adds to whatever is already there. Most control kinds get two passes, one for
        /// tags with a closing element and one for self-closing tags. A name already present with
        /// the same Type is skipped, so the first pass that yields an ID decides its Value. Any
        /// exception, such as a missing file, ends the scan and is swallowed, leaving whatever was
        /// added up to that point.
        /// </summary>
        public ArrayList ReadFile(string filepath)
        {
            ArrayList parmList = new ArrayList();
            try
            {
                FileInfo file = new FileInfo(filepath);
                // The whole file is read into memory at once. StreamReader detects the encoding
                // from a byte-order mark and otherwise uses UTF-8.
                StreamReader sr = new StreamReader(filepath);
                string Content = sr.ReadToEnd();
                sr.Close();

                // A lazy match from the opening tag name to the nearest following closing tag;
                // (.|\n*) lets the match run across line breaks, which . alone would not. Example:
                // <asp:TextBox ID="txtName" runat="server">Ann</asp:TextBox> yields one match that
                // covers the whole element.
                string pattern = @"<asp:TextBox(.|\n*)+?</asp:TextBox>";
                // Regex.Matches returns non-overlapping matches from left to right, so within a
                // pass, document order decides which of two tags sharing an ID is seen first.
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    // Every control kind reuses the TextBox only as a holder for two strings, ID
                    // and Text; no other TextBox behaviour is used.
                    TextBox control = GetTextBoxProperties(tag);
                    // For the example above, Name becomes txtName and Value becomes Ann.
                    parm.Name = control.ID.Trim();
                    parm.Value = control.Text.Trim();
                    // Every parameter ReadFile creates is typed String, so the Type half of the
                    // duplicate check never separates two entries; in effect, names must be
                    // unique.
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                // Self-closing form. A tag like <asp:TextBox ID="txtCity" runat="server" /> has no
                // inner text, so GetTextBoxProperties returns an empty Text and the parameter's
                // Value is empty. Because this pass runs after the closed-tag pass, an ID found by
                // both keeps the value from the first.
                pattern = @"<asp:TextBox(.|\n*)+?/>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim();
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                // cc1 and mibera IntegerField, AjaxDate and TimeSelector tags are handled exactly
                // like text boxes: one String parameter named by the bare ID.
                pattern = @"<cc1:IntegerField(.|\n*)+?</cc1:IntegerField>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim();
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                pattern = @"<cc1:IntegerField(.|\n*)+?/>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim();
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                // For mibera:IntegerField the self-closing pass runs before the closed-tag pass,
                // the reverse of the other kinds, so for an ID found by both the self-closing
                // tag's value is kept.
                pattern = @"<mibera:IntegerField(.|\n*)+?/>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim();
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                pattern = @"<mibera:IntegerField(.|\n*)+?</mibera:IntegerField>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim();
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                // Dates are kept as the raw inner text; Type stays String, so GetPropertyType
                // reports these parameters as String, not DateTime.
                pattern = @"<mibera:AjaxDate(.|\n*)+?</mibera:AjaxDate>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim();
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                pattern = @"<mibera:AjaxDate(.|\n*)+?/>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim();
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                // Any inner text of a TimeSelector becomes the Value as it stands; it is not
                // parsed as a time.
                pattern = @"<tmepckr:TimeSelector(.|\n*)+?</tmepckr:TimeSelector>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim();
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                pattern = @"<tmepckr:TimeSelector(.|\n*)+?/>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim();
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                // Suggest-style controls produce two parameters, ID+"Text" and ID+"Value", both
                // seeded with the same inner text. Example: ID="sugCity" with inner text Rome
                // gives sugCityText=Rome and sugCityValue=Rome.
                pattern = @"<mibera:SuggestTextBox(.|\n*)+?</mibera:SuggestTextBox>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim() + "Text";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);

                    // Each half is checked separately, so if only one of the two names already
                    // exists, the other is still added.
                    parm = new Parameter();
                    parm.Name = control.ID.Trim() + "Value";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                pattern = @"<mibera:SuggestTextBox(.|\n*)+?/>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim() + "Text";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                    parm = new Parameter();
                    parm.Name = control.ID.Trim() + "Value";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                // The CMSAutoSuggest passes follow the SuggestTextBox rules: one Text and one
                // Value parameter per ID.
                pattern = @"<CMSAutoSuggest:AutoSuggestTextBox(.|\n*)+?</CMSAutoSuggest:AutoSuggestTextBox>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim() + "Text";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);

                    parm = new Parameter();
                    parm.Name = control.ID.Trim() + "Value";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                pattern = @"<CMSAutoSuggest:AutoSuggestTextBox(.|\n*)+?/>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim() + "Text";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                    parm = new Parameter();
                    parm.Name = control.ID.Trim() + "Value";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                // A CheckBox gives a single parameter named by the bare ID, with no suffix.
                pattern = @"<asp:CheckBox(.|\n*)+?</asp:CheckBox>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim();
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                // The prefix <asp:CheckBox is also the start of <asp:CheckBoxList, so a
                // self-closing CheckBoxList tag is already collected here, and the later
                // CheckBoxList passes skip its ID.
                pattern = @"<asp:CheckBox(.|\n*)+?/>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim();
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                // Drop-down lists, like suggest boxes, give a Text/Value pair of parameters.
                pattern = @"<mibera:DropDownList(.|\n*)+?</mibera:DropDownList>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim() + "Text";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);

                    parm = new Parameter();
                    parm.Name = control.ID.Trim() + "Value";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                pattern = @"<mibera:DropDownList(.|\n*)+?/>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim() + "Text";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                    parm = new Parameter();
                    parm.Name = control.ID.Trim() + "Value";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                // When the first child is a tag, e.g. <asp:DropDownList ID="ddl"
                // runat="server"><asp:ListItem>A</asp:ListItem>, GetTextBoxProperties reads only
                // what lies between the opening tag and that child. Here that is "><", which
                // strips to an empty Value for both ddlText and ddlValue.
                pattern = @"<asp:DropDownList(.|\n*)+?</asp:DropDownList>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim() + "Text";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);

                    parm = new Parameter();
                    parm.Name = control.ID.Trim() + "Value";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                pattern = @"<asp:DropDownList(.|\n*)+?/>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim() + "Text";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                    parm = new Parameter();
                    parm.Name = control.ID.Trim() + "Value";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                // A CheckBoxList gives one parameter named by the bare ID, unlike RadioButtonList
                // below, which gets a Text/Value pair.
                pattern = @"<asp:CheckBoxList(.|\n*)+?</asp:CheckBoxList>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim();
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                pattern = @"<asp:CheckBoxList(.|\n*)+?/>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim();
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                // A RadioButtonList is split into ID+"Text" and ID+"Value", both seeded with the
                // same inner text.
                pattern = @"<asp:RadioButtonList(.|\n*)+?</asp:RadioButtonList>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim() + "Text";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                    parm = new Parameter();
                    parm.Name = control.ID.Trim() + "Value";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                pattern = @"<asp:RadioButtonList(.|\n*)+?/>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim() + "Text";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);

                    parm = new Parameter();
                    parm.Name = control.ID.Trim() + "Value";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                // Buttons go to ActionButtons instead of DynamicProperties and carry only a Name.
                // Both tag forms are scanned in one loop over the two patterns, with the closed
                // form first.
                string[] TagList = { @"<asp:Button(.|\n*)+?</asp:Button>", @"<asp:Button(.|\n*)+?/>" };
                for (int i = 0; i < TagList.Length; i++)
                {
                    foreach (Match theMatch in Regex.Matches(Content, TagList[i]))
                    {
                        Parameter parm = new Parameter();
                        string tag = theMatch.ToString();
                        TextBox control = GetTextBoxProperties(tag);
                        parm.Name = control.ID.Trim();
                        parm.Type = ParameterType.String;
                        if (!ActionButtons.Exists(controlParam => controlParam.Name == parm.Name && controlParam.Type == parm.Type))
                        {
                            ActionButtons.Add(parm);
                            // btnSubmit is taken as the default action. It is assigned only when
                            // that ID is first added; otherwise ActionButton is left as it was,
                            // including a value set by an earlier page.
                            if (parm.Name == "btnSubmit")
                            {
                                this.ActionButton = parm.Name;
                            }
                        }
                    }
                }
                // The closed FormAutoCompleteControl_UC form is parsed with GetTextBoxProperties
                // and yields a Text/Value pair.
                pattern = @"<CMSAutoSuggest:FormAutoCompleteControl_UC(.|\n*)+?</CMSAutoSuggest:FormAutoCompleteControl_UC>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    TextBox control = GetTextBoxProperties(tag);
                    parm.Name = control.ID.Trim() + "Text";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);

                    parm = new Parameter();
                    parm.Name = control.ID.Trim() + "Value";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
                pattern = @"<CMSAutoSuggest:FormAutoCompleteControl_UC(.|\n*)+?/>";
                foreach (Match theMatch in Regex.Matches(Content, pattern))
                {
                    Parameter parm = new Parameter();
                    string tag = theMatch.ToString();
                    // The self-closing form is parsed with GetAutoCompleteProperties, which needs
                    // a space before ID; the closed form above uses GetTextBoxProperties.
                    TextBox control = GetAutoCompleteProperties(tag);
                    parm.Name = control.ID.Trim() + "Text";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                    parm = new Parameter();
                    parm.Name = control.ID.Trim() + "Value";
                    parm.Value = control.Text.Trim();
                    parm.Type = ParameterType.String;
                    if (!DynamicProperties.Exists(pControl => pControl.Name == parm.Name && pControl.Type == parm.Type))
                        DynamicProperties.Add(parm);
                }
            }
            catch (Exception)
            {
            }
            return parmList;
        }

        /// <summary>
        /// Extracts two strings from one tag with regular expressions rather than a markup parser:
        /// Text is the first run between a '&gt;' and the next '&lt;', and ID is the first
        /// occurrence of the letters ID up to the next whitespace. Both are stripped of angle
        /// brackets, quotes and surrounding whitespace. When a pattern finds nothing,
        /// Match.ToString() gives an empty string, so the field ends up empty rather than null.
        /// </summary>
        public TextBox GetTextBoxProperties(string Tag)
        {
            TextBox control = new TextBox();
            // Example: <asp:TextBox ID="txtName" runat="server">Ann</asp:TextBox> matches ">Ann<",
            // which becomes Ann. In a self-closing tag the only '>' is the last character and no
            // '<' follows, so Text is empty.
            Regex regex = new Regex(">(.|\n*)+?<");
            Match theMatch = regex.Match(Tag);
            string value = theMatch.ToString();
            value = value.Replace(">", string.Empty);
            value = value.Replace("<", string.Empty);
            // Quotes are removed anywhere in the text, not just at the ends, so inner text such as
            // say "hi" becomes say hi.
            value = value.Replace("\"", string.Empty);
            value = value.Trim();
            control.Text = value;
            // The search is case-sensitive and takes the first match anywhere in the tag. For
            // ID="txtName" runat it matches ID="txtName" followed by the space, which the next
            // lines reduce to txtName.
            regex = new Regex("ID(.|\\n*)+?\\s");
            theMatch = regex.Match(Tag);
            string id = theMatch.ToString();
            id = id.Replace("ID=", string.Empty);
            id = id.Replace("\"", string.Empty);
            id = id.Trim();
            control.ID = id;
            return control;
        }
        /// <summary>
        /// Performs the same extraction as GetTextBoxProperties except for the ID search. ReadFile
        /// calls it only for self-closing FormAutoCompleteControl_UC tags.
        /// </summary>
        public TextBox GetAutoCompleteProperties(string Tag)
        {
            TextBox control = new TextBox();
            Regex regex = new Regex(">(.|\n*)+?<");
            Match theMatch = regex.Match(Tag);
            string value = theMatch.ToString();
            value = value.Replace(">", string.Empty);
            value = value.Replace("<", string.Empty);
            value = value.Replace("\"", string.Empty);
            value = value.Trim();
            control.Text = value;
            // Unlike GetTextBoxProperties, a space must precede ID, so the letters ID inside a
            // longer attribute name such as ClientIDMode are not taken.
            regex = new Regex(" ID(.|\\n*)+?\\s");
            theMatch = regex.Match(Tag);
            string id = theMatch.ToString();
            id = id.Replace("ID=", string.Empty);
            id = id.Replace("\"", string.Empty);
            id = id.Trim();
            control.ID = id;
            return control;
        }

        /// <summary>
        /// Visible and serialized, unlike ActionButtons; RefreshProperties.All makes a property
        /// grid re-query all properties when this value changes. It is the single source for
        /// GetParameterPropertyDescriptors and GetPropertyType.
        /// </summary>
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public List<Parameter> DynamicProperties
        {
            get { return (List<Parameter>)GetValue(DynamicPropertiesProperty); }
            set { SetValue(DynamicPropertiesProperty, value); }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public WorkflowParameterBindingCollection ParameterBindings
        {
            // The getter uses as, so a stored value of another type reads back as null.
            get { return GetValue(ParameterBindingsProperty) as WorkflowParameterBindingCollection; }
            set { SetValue(ParameterBindingsProperty, value); }
        }
        #endregion

        #region Manage Dynamic Properties
        /// <summary>
        /// Adds one ParameterPropertyDescriptor per dynamic parameter to the given dictionary,
        /// keyed by the descriptor's Name. An existing entry with that key is overwritten rather
        /// than duplicated, and entries with other keys are left in place.
        /// </summary>
        internal void GetParameterPropertyDescriptors(IDictionary properties)
        {
            PropertyDescriptor pd;

            foreach (Parameter p in DynamicProperties)
            {
                pd = new ParameterPropertyDescriptor(p);
                properties[pd.Name] = pd;
            }
        }

        /// <summary>
        /// Reports read access for every property name, whether or not it names a dynamic
        /// parameter; neither argument is consulted.
        /// </summary>
        public System.Workflow.ComponentModel.Compiler.AccessTypes GetAccessType(IServiceProvider serviceProvider, string propertyName)
        {
            return System.Workflow.ComponentModel.Compiler.AccessTypes.Read;
        }

        /// <summary>
        /// Finds the first dynamic parameter whose name equals propertyName exactly (ordinal,
        /// case-sensitive) and maps its ParameterType to a CLR type. A match with any other
        /// ParameterType falls through the switch and the search goes on; no match returns null.
        /// Example: after scanning a page with SuggestTextBox sugCity, sugCityValue maps to
        /// typeof(String), while SUGCITYVALUE returns null.
        /// </summary>
        public Type GetPropertyType(IServiceProvider serviceProvider, string propertyName)
        {
            foreach (Parameter p in DynamicProperties)
            {
                if (p.Name.Equals(propertyName))
                {
                    switch (p.Type)
                    {
                        case ParameterType.Integer:
                            return typeof(Int32);
                        case ParameterType.String:
                            return typeof(String);
                        case ParameterType.DateTime:
                            return typeof(DateTime);
                    }
                }
            }
            return null;
        }
        #endregion Manage Dynamic Properties
    }


}
