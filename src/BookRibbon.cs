/*
 * Provides a two-row toolbar that edits one editor's book page settings: font, size, line spacing,
 * frame and its colour, export, margins and page numbering. Bind loads an editor's settings into
 * the controls with syncing raised so no change events leak back. Afterwards each control calls
 * Apply with a key, which copies the held settings, changes that one field, validates, and raises
 * SettingsChanged with a fresh copy. OnLayout stacks the two wrapping rows and resizes the control
 * to fit them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
namespace UyghurEditPP{public sealed class BookRibbon:UserControl{FlowLayoutPanel appearance,pagination;PremiumKnopka font,color,export;PremiumTizim frames,alignment,numberStyle;CheckBox pageNumbers,hideFirst;ContextMenuStrip exportMenu;TextEditor owner;BookSettings settings;Func<string,string> translate;string signature,language;bool syncing;
/// <summary>
/// numbers is keyed by the same strings Apply switches on; captions and hints map controls to
/// untranslated keys that Bind turns into text, tooltips and accessible names.
/// </summary>
Dictionary<string,NumericUpDown> numbers=new Dictionary<string,NumericUpDown>();Dictionary<Control,string> captions=new Dictionary<Control,string>(),hints=new Dictionary<Control,string>();ToolTip tips=new ToolTip();
public event Action<TextEditor,BookSettings> SettingsChanged;public event Action<string> ExportRequested;
public BookRibbon(){
Font=new Font(Tema.UiFont,9.5F);DoubleBuffered=true;Padding=new Padding(Tema.Scale(10),Tema.Scale(5),Tema.Scale(10),Tema.Scale(6));
appearance=Row();pagination=Row();
var page=new Label{Text="A4 · 210 × 297 mm",AutoSize=true,Margin=new Padding(Tema.Scale(6),Tema.Scale(9),Tema.Scale(10),0)};appearance.Controls.Add(page);
font=Button(140);hints[font]="Xet nusxisi";appearance.Controls.Add(font);font.Click+=(s,e)=>ChooseFont();
// Each key given here is the case label Apply later uses for that spinner.
Number(appearance,"size","pt","Xet chongluqi (pt)",6M,72M,1,53);Number(appearance,"spacing","↕","Qur ariliqi",1M,3M,2,53);
frames=Combo(145);hints[frames]="Chégra";appearance.Controls.Add(frames);frames.SelectedIndexChanged+=(s,e)=>Apply("frame");
color=new ColorButton{Width=Tema.Scale(34),Height=Tema.Scale(30),Uslub=KnopkaUslubi.Chegra,Margin=new Padding(Tema.Scale(3))};hints[color]="Ramka rengi";appearance.Controls.Add(color);color.Click+=(s,e)=>ChooseColor();
export=Button(150);export.Text="PDF / Word / TXT  ▾";appearance.Controls.Add(export);export.Click+=(s,e)=>ShowExports();
// Margin limits stop at 210 mm for left and right and 297 mm for top and bottom, the page size
// shown in the label.
Number(pagination,"left","← mm","Sol girwek (mm)",5M,210M,1,53);Number(pagination,"right","→ mm","Ong girwek (mm)",5M,210M,1,53);Number(pagination,"top","↑ mm","Ust girwek (mm)",5M,297M,1,53);Number(pagination,"bottom","↓ mm","Ast girwek (mm)",5M,297M,1,53);
pageNumbers=Check("numbering","Bet nomuri");pagination.Controls.Add(pageNumbers);
alignment=Combo(95);hints[alignment]="Nomur orni";pagination.Controls.Add(alignment);alignment.SelectedIndexChanged+=(s,e)=>Apply("alignment");
// numberStyle items are added as given and never rebuilt, unlike frames and alignment, which Bind
// refills with translated names.
numberStyle=Combo(135);hints[numberStyle]="Nomur beziki";pagination.Controls.Add(numberStyle);foreach(var v in BookPageRenderer.NumberStyles)numberStyle.Items.Add(v);numberStyle.SelectedIndexChanged+=(s,e)=>Apply("numberStyle");
Number(pagination,"start","#","Bashlinish nomuri",1M,999999M,0,70);hideFirst=Check("hideFirst","Birinchi bet nomurini yoshurush");pagination.Controls.Add(hideFirst);
RefreshTheme();}

/// <summary>
/// Rows are direct children positioned by OnLayout, not docked.
/// </summary>
FlowLayoutPanel Row(){var r=new FlowLayoutPanel{WrapContents=true,Margin=Padding.Empty,Padding=Padding.Empty,RightToLeft=RightToLeft.No};Controls.Add(r);return r;}
PremiumKnopka Button(int width){return new PremiumKnopka{Width=Tema.Scale(width),Height=Tema.Scale(30),Font=Font,Uslub=KnopkaUslubi.Chegra,Margin=new Padding(Tema.Scale(3))};}
PremiumTizim Combo(int width){return new PremiumTizim{Width=Tema.Scale(width),Font=Font,Margin=new Padding(Tema.Scale(3),Tema.Scale(4),Tema.Scale(3),0)};}
/// <summary>
/// The caption goes through captions so Bind translates it, and toggling calls Apply with key.
/// </summary>
CheckBox Check(string key,string caption){var c=new CheckBox{AutoSize=true,Font=Font,Margin=new Padding(Tema.Scale(8),Tema.Scale(8),Tema.Scale(8),0)};captions[c]=caption;c.CheckedChanged+=(s,e)=>Apply(key);return c;}
/// <summary>
/// Wraps a caption and spinner in a bordered group, registers the spinner under key and routes its
/// changes to Apply; zero decimals step by 1, otherwise by 0.1. The same hint goes to both group
/// and spinner.
/// </summary>
void Number(FlowLayoutPanel row,string key,string caption,string hint,decimal min,decimal max,int decimals,int width=53){
 var group=new FlowLayoutPanel{AutoSize=true,AutoSizeMode=AutoSizeMode.GrowAndShrink,WrapContents=false,Padding=new Padding(Tema.Scale(4)),Margin=new Padding(Tema.Scale(3)),RightToLeft=RightToLeft.No};
 var label=new Label{Text=caption,AutoSize=true,Margin=new Padding(Tema.Scale(3),Tema.Scale(2),Tema.Scale(5),0)};
 var input=new NumericUpDown{Minimum=min,Maximum=max,DecimalPlaces=decimals,Increment=decimals==0?1M:.1M,Width=Tema.Scale(width),BorderStyle=BorderStyle.None,Font=Font,Margin=new Padding(0,Tema.Scale(2),0,0),TextAlign=HorizontalAlignment.Center};
 group.Controls.Add(label);group.Controls.Add(input);row.Controls.Add(group);
 group.Paint+=(s,e)=>Tema.Chegrila(e.Graphics,new Rectangle(0,0,group.Width-1,group.Height-1),Tema.Chegra,Tema.Scale(5),1);
 numbers[key]=input;hints[group]=hints[input]=hint;input.ValueChanged+=(s,e)=>Apply(key);
}
/// <summary>
/// Setting NumericUpDown.Value outside Minimum..Maximum throws, so stored values are bounded first;
/// a 320 mm top margin shows as 297.
/// </summary>
static decimal Clamp(NumericUpDown input,double value){return Math.Max(input.Minimum,Math.Min(input.Maximum,(decimal)value));}

public void Bind(TextEditor editor,BookSettings source,Func<string,string> t,bool rtl){
 // signature is the settings' XML text and language joins one translated caption with the rtl
 // flag, so rebinding the same editor with unchanged settings and language returns at once; since
 // Apply updates signature, settings echoed back unchanged after Apply are skipped too.
 var nextSignature=source.ToXml().ToString();var nextLanguage=t("Bet nomuri")+rtl;if(owner==editor&&signature==nextSignature&&language==nextLanguage)return;
 // syncing stays raised through the whole fill, because each assignment below would otherwise fire
 // Apply and publish half-loaded settings.
 syncing=true;SuspendLayout();appearance.SuspendLayout();pagination.SuspendLayout();
 try{owner=editor;settings=source.Copy();translate=t;signature=nextSignature;language=nextLanguage;appearance.FlowDirection=pagination.FlowDirection=rtl?FlowDirection.RightToLeft:FlowDirection.LeftToRight;
 foreach(var pair in captions){pair.Key.Text=t(pair.Value);pair.Key.RightToLeft=rtl?RightToLeft.Yes:RightToLeft.No;}
 foreach(var pair in hints){string text=t(pair.Value);tips.SetToolTip(pair.Key,text);pair.Key.AccessibleName=text;}
 font.Text=settings.FontFamily;font.Ong=rtl;frames.RightToLeft=alignment.RightToLeft=rtl?RightToLeft.Yes:RightToLeft.No;
 // Size goes in as points (stored 16 becomes 12.0), and every number except start is clamped into
 // its spinner's range.
 numbers["size"].Value=Clamp(numbers["size"],source.FontSize*.75);numbers["spacing"].Value=Clamp(numbers["spacing"],source.LineSpacing);
 numbers["left"].Value=Clamp(numbers["left"],source.MarginLeftMm);numbers["right"].Value=Clamp(numbers["right"],source.MarginRightMm);numbers["top"].Value=Clamp(numbers["top"],source.MarginTopMm);numbers["bottom"].Value=Clamp(numbers["bottom"],source.MarginBottomMm);numbers["start"].Value=source.NumberStart;
 // Rebuilding the items on each Bind lets their text follow the language; SelectedIndex then
 // restores the stored choice.
 frames.Items.Clear();foreach(var name in Kart.Chegralar)frames.Items.Add(t(name));frames.SelectedIndex=settings.Frame;
 alignment.Items.Clear();foreach(var name in new[]{"Sol","Ottura","Ong"})alignment.Items.Add(t(name));alignment.SelectedIndex=settings.NumberAlignment;pageNumbers.Checked=settings.PageNumbers;hideFirst.Checked=settings.HideFirstNumber;numberStyle.SelectedIndex=settings.NumberStyle;color.ForeColor=Color.FromArgb(settings.FrameColor);
 // Numbering options are enabled only while page numbers are on; Apply repeats this after each
 // change.
 alignment.Enabled=hideFirst.Enabled=numberStyle.Enabled=numbers["start"].Enabled=source.PageNumbers;
 }finally{appearance.ResumeLayout(true);pagination.ResumeLayout(true);syncing=false;ResumeLayout(false);}PerformLayout();}

/// <summary>
/// Works on a copy so a rejected change leaves settings as it was. Keys with no case, such as font
/// and color, pass through unchanged because their handlers already wrote settings.
/// </summary>
void Apply(string changed){if(syncing||owner==null)return;var next=settings.Copy();
 switch(changed){case"left":next.MarginLeftMm=(double)numbers[changed].Value;break;case"right":next.MarginRightMm=(double)numbers[changed].Value;break;case"top":next.MarginTopMm=(double)numbers[changed].Value;break;case"bottom":next.MarginBottomMm=(double)numbers[changed].Value;break;case"size":next.FontSize=(double)numbers[changed].Value/.75;break;case"spacing":next.LineSpacing=(double)numbers[changed].Value;break;case"start":next.NumberStart=(int)numbers[changed].Value;break;case"frame":next.Frame=frames.SelectedIndex;break;case"alignment":next.NumberAlignment=alignment.SelectedIndex;break;case"numberStyle":next.NumberStyle=numberStyle.SelectedIndex;break;case"numbering":next.PageNumbers=pageNumbers.Checked;break;case"hideFirst":next.HideFirstNumber=hideFirst.Checked;break;}
 // An ArgumentException from Validate shows a three-second tooltip under the ribbon's centre and
 // returns without raising SettingsChanged.
 try{next.Validate();}catch(ArgumentException){tips.Show(translate("Bet girwekliri tékistke yéterlik orun qaldurushi kérek."),this,Width/2,Height,3000);return;}
 settings=next;signature=next.ToXml().ToString();alignment.Enabled=hideFirst.Enabled=numberStyle.Enabled=numbers["start"].Enabled=next.PageNumbers;
 // Subscribers get their own copy, so changing it does not alter the ribbon's settings.
 if(SettingsChanged!=null)SettingsChanged(owner,next.Copy());}
/// <summary>
/// The picker's family and styles go straight into settings. The size spinner is set under syncing
/// so its ValueChanged doesn't publish a partial change, FontSize is then taken from the result
/// rather than the rounded spinner, and Apply("font") validates and publishes all of it.
/// </summary>
void ChooseFont(){if(settings==null)return;using(var picker=new BookFontPicker(translate,appearance.FlowDirection==FlowDirection.RightToLeft,settings)){if(picker.ShowDialog(this)==DialogResult.OK){settings.FontFamily=picker.Result.FontFamily;settings.FontBold=picker.Result.FontBold;settings.FontItalic=picker.Result.FontItalic;syncing=true;numbers["size"].Value=Clamp(numbers["size"],picker.Result.FontSize*.75);syncing=false;settings.FontSize=picker.Result.FontSize;font.Text=settings.FontFamily;Apply("font");}}}
/// <summary>
/// Like ChooseFont, this writes settings directly, then calls Apply with a key that has no case, so
/// only validation and publication run; Invalidate repaints the dot in the new colour.
/// </summary>
void ChooseColor(){if(settings==null)return;using(var picker=new BookColorPicker(translate,appearance.FlowDirection==FlowDirection.RightToLeft,Color.FromArgb(settings.FrameColor))){if(picker.ShowDialog(this)==DialogResult.OK){settings.FrameColor=picker.Result.ToArgb();color.ForeColor=picker.Result;color.Invalidate();Apply("color");}}}
/// <summary>
/// The menu is created once and its items rebuilt on each show so captions follow the current
/// translation.
/// </summary>
void ShowExports(){if(exportMenu==null)exportMenu=new ContextMenuStrip{Font=Font,Renderer=new PremiumRenderer()};var menu=exportMenu;menu.RightToLeft=appearance.FlowDirection==FlowDirection.RightToLeft?RightToLeft.Yes:RightToLeft.No;menu.Items.Clear();foreach(var type in new[]{"pdf","docx","txt"}){menu.Items.Add(translate(type=="pdf"?"PDF chiqarish":type=="docx"?"Word chiqarish":"TXT chiqarish"),null,(s,e)=>{if(ExportRequested!=null)ExportRequested(type);});}menu.Show(export,new Point(0,export.Height));}

/// <summary>
/// ApplyTheme overwrites every ForeColor, the colour button's included, so the frame colour is
/// restored afterwards.
/// </summary>
public void RefreshTheme(){ApplyTheme(this);if(settings!=null)color.ForeColor=Color.FromArgb(settings.FrameColor);Invalidate(true);}
static void ApplyTheme(Control control){control.BackColor=Tema.Qara1;control.ForeColor=Tema.Text;foreach(Control child in control.Controls)ApplyTheme(child);}
/// <summary>
/// The null check covers layout requests that arrive before the constructor creates the rows. Each
/// row gets the full inner width and the larger of 36 scaled pixels and its wrapped preferred
/// height. The ribbon's Height becomes the stacked total plus bottom padding and one pixel for the
/// line OnPaint draws: if Scale returned its input, paddings of 5 and 6 with two 36-pixel rows give
/// 84.
/// </summary>
protected override void OnLayout(LayoutEventArgs e){base.OnLayout(e);if(appearance==null||pagination==null)return;int width=Math.Max(1,ClientSize.Width-Padding.Horizontal);int top=Padding.Top;foreach(var row in new[]{appearance,pagination}){int height=Math.Max(Tema.Scale(36),row.GetPreferredSize(new Size(width,0)).Height);row.SetBounds(Padding.Left,top,width,height);top+=height;}int needed=top+Padding.Bottom+1;if(Height!=needed)Height=needed;}
/// <summary>
/// Draws the one-pixel separator along the bottom edge that OnLayout reserves room for.
/// </summary>
protected override void OnPaint(PaintEventArgs e){base.OnPaint(e);using(var pen=new Pen(Tema.Chegra))e.Graphics.DrawLine(pen,0,Height-1,Width,Height-1);}
/// <summary>
/// tips and exportMenu are not in Controls, so they are disposed here.
/// </summary>
protected override void Dispose(bool disposing){if(disposing){tips.Dispose();if(exportMenu!=null)exportMenu.Dispose();}base.Dispose(disposing);}

///<summary>Rehitini körsitidighan kichik tüzük düme.</summary>
sealed class ColorButton:PremiumKnopka{protected override void OnPaint(PaintEventArgs e){base.OnPaint(e);int size=Tema.Scale(12);using(var brush=new SolidBrush(ForeColor))e.Graphics.FillEllipse(brush,(Width-size)/2,(Height-size)/2,size,size);}}
}}
