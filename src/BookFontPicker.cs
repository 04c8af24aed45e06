/*
 * Shows a modal picker for a book's font family, point size, bold and italic, with a live preview.
 * The constructor stacks a search box, the family list, a size and style row, the preview and a
 * button row through BookPickerUi, then wires every input to repaint the preview. Edits stay on
 * the dialog's controls until Apply. Apply copies the starting settings, writes the choices into
 * the copy, validates it and exposes it as Result with an OK result, so cancelling leaves Result
 * unset.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
namespace UyghurEditPP{
///<summary>Kitab tipidiki xet nusxi, chongluqi we belgilirini bitta körünmester dialogta özgertish.</summary>
public sealed class BookFontPicker:PremiumDialog{
/// <summary>
/// source is the dialog's own copy of the caller's settings, so nothing here changes the caller's
/// object; Result is built from it only in Apply.
/// </summary>
readonly BookSettings source;readonly PremiumTizim families;readonly NumericUpDown size;readonly CheckBox bold,italic;readonly Panel preview;readonly PremiumKnopka accept;
public BookSettings Result{get;private set;}
public BookFontPicker(Func<string,string> t,bool rtl,BookSettings settings){
 source=settings.Copy();var body=BookPickerUi.Body(this,t("Xet nusxisi"),rtl,390);
 var search=new YumilaqTextBox{Font=Font,RightToLeft=rtl?RightToLeft.Yes:RightToLeft.No,AccessibleName=t("Izdesh...")};search.Qutisi.Text="";BookPickerUi.Add(body,search,38);QabiqYardem.Korsetme(search.Qutisi,t("Izdesh..."));
 // The current family is added before Distinct, so it stays listed and selectable even when it
 // isn't installed; names stays the unfiltered list that the search handler filters from.
 families=new PremiumTizim{Font=Font,XetKorset=true,AccessibleName=t("Xet nusxisi")};string[] names;using(var installed=new InstalledFontCollection())names=installed.Families.Select(f=>f.Name).Concat(new[]{settings.FontFamily}).Distinct().OrderBy(n=>n).ToArray();families.Items.AddRange(names);families.SelectedItem=settings.FontFamily;BookPickerUi.Add(body,families,40);
 // Settings hold the size divided by 0.75 while the spinner shows points: a stored 16 appears as
 // 12.0 pt, and Apply divides back to 16.
 var options=new FlowLayoutPanel{FlowDirection=rtl?FlowDirection.RightToLeft:FlowDirection.LeftToRight,RightToLeft=RightToLeft.No};size=BookPickerUi.Number(6M,72M,(decimal)(settings.FontSize*.75),70);size.DecimalPlaces=1;size.AccessibleName=t("Xet chongluqi (pt)");bold=new CheckBox{Text=t("Qélin xet"),Checked=settings.FontBold,AutoSize=true,ForeColor=Tema.Text,Margin=new Padding(Tema.Scale(10),Tema.Scale(6),Tema.Scale(8),0),RightToLeft=rtl?RightToLeft.Yes:RightToLeft.No};italic=new CheckBox{Text=t("Yantu xet"),Checked=settings.FontItalic,AutoSize=true,ForeColor=Tema.Text,Margin=bold.Margin,RightToLeft=bold.RightToLeft};options.Controls.Add(size);options.Controls.Add(new Label{Text="pt",AutoSize=true,ForeColor=Tema.TextMuted,Margin=new Padding(0,Tema.Scale(8),0,0)});options.Controls.Add(bold);options.Controls.Add(italic);BookPickerUi.Add(body,options,44);
 preview=new Panel{BackColor=Tema.Qara2};preview.Paint+=PaintPreview;BookPickerUi.Add(body,preview,-1);
 // The apply button is kept so the handlers below can disable it whenever the list has no
 // selection.
 accept=BookPickerUi.Actions(body,this,t,rtl,Apply);
 ///<summary>Xet alohide ulansa, duméni we aldinqi körünüshni yéngilash.</summary>
 families.SelectedIndexChanged+=(s,e)=>{accept.Enabled=families.SelectedItem!=null;preview.Invalidate();};
 ///<summary>Chongluq özgersimila aldinqi körünüshni yéngilash.</summary>
 size.ValueChanged+=(s,e)=>preview.Invalidate();
 ///<summary>Qélin belgi almashqanda aldinqi körünüshni yéngilash.</summary>
 bold.CheckedChanged+=(s,e)=>preview.Invalidate();
 ///<summary>Yantu belgi almashqanda aldinqi körünüshni yéngilash.</summary>
 italic.CheckedChanged+=(s,e)=>preview.Invalidate();
 ///<summary>Izdesh qutisi özgerse sanaqlar süzülgen tizimge qaytidin toldurulidu.</summary>
 search.Qutisi.TextChanged+=(s,e)=>{var current=families.SelectedItem as string;families.BeginUpdate();families.Items.Clear();families.Items.AddRange(names.Where(n=>n.IndexOf(search.Text.Trim(),StringComparison.CurrentCultureIgnoreCase)>=0).ToArray());families.SelectedIndex=current!=null&&families.Items.Contains(current)?families.Items.IndexOf(current):families.Items.Count>0?0:-1;families.EndUpdate();accept.Enabled=families.SelectedItem!=null;preview.Invalidate();};
}
/// <summary>
/// Returns without closing when the filtered list has nothing selected. Starting from a fresh copy
/// of source keeps every setting this dialog doesn't show, and Validate runs before Result is
/// assigned, so a throwing Validate leaves Result unset.
/// </summary>
void Apply(){if(families.SelectedItem==null)return;var next=source.Copy();next.FontFamily=(string)families.SelectedItem;next.FontSize=(double)size.Value/.75;next.FontBold=bold.Checked;next.FontItalic=italic.Checked;next.Validate();Result=next;DialogResult=DialogResult.OK;Close();}
/// <summary>
/// size.Value is passed as a point size, matching the spinner. If the family rejects the requested
/// style with an ArgumentException, the preview falls back to the starting family in regular style,
/// and the using disposes whichever font was made. Text is inset 12 scaled pixels from the rounded
/// border, wraps, and runs right-to-left when the dialog does.
/// </summary>
void PaintPreview(object sender,PaintEventArgs e){var rect=new Rectangle(0,0,preview.Width-1,preview.Height-1);Tema.Chegrila(e.Graphics,rect,Tema.Chegra,Tema.Scale(8),1);var style=(bold.Checked?FontStyle.Bold:FontStyle.Regular)|(italic.Checked?FontStyle.Italic:FontStyle.Regular);Font drawn;try{drawn=new Font(families.SelectedItem as string??source.FontFamily,(float)size.Value,style);}catch(ArgumentException){drawn=new Font(source.FontFamily,(float)size.Value);}using(drawn)TextRenderer.DrawText(e.Graphics,"سالام ئۇيغۇرچە كىتاب\r\nNorvario · Aa Bb 0123456789",drawn,Rectangle.Inflate(rect,-Tema.Scale(12),-Tema.Scale(12)),Tema.Text,TextFormatFlags.HorizontalCenter|TextFormatFlags.VerticalCenter|TextFormatFlags.WordBreak|(RightToLeft==RightToLeft.Yes?TextFormatFlags.RightToLeft:0));}
}}
