/*
 * Builds a self-running PowerPoint slide show from a list of picture files by driving PowerPoint
 * through COM automation. ShowPresentation and ShowPresentationZip each open the template as a new
 * untitled presentation and add one title-only slide per picture, with the picture scaled and
 * centered. Each slide gets a 3-second auto-advance and an entry effect drawn from EffectArray,
 * and the result is saved as a show file before PowerPoint quits. ShowPresentationZip first passes
 * each picture through CReduImg and places a JPEG copy from a temp folder instead of the original
 * file. Progress goes out through FinallyASlide, Close sets a flag that both loops poll, and
 * finish becomes true whenever either method ends.
 */
using System;
using Office;
using PowerPoint;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using element.controls;

namespace _ixtaroFactory.Manager
{
    public class CreatePPT
    {
        /// <summary>
        /// Path of the template opened by both build methods, by default config\5dfly.pot under the
        /// startup folder; it is read only at pres.Open, so a change during a run affects later
        /// runs.
        /// </summary>
        private string m_Template = System.Windows.Forms.Application.StartupPath + "\\config\\5dfly.pot";

        public string PPt_Template
        {
            set
            {
                m_Template = value;
            }
            get
            {
                return m_Template;
            }
        }

        public bool finish = false;
        /// <summary>
        /// Raised several times per picture with a boxed int as sender: the codes 100010, 100030,
        /// 100070, 100090 and 100100 in that order, then the zero-based index i of the finished
        /// slide.
        /// </summary>
        public event EventHandler  FinallyASlide;
        
        /// <summary>
        /// ppEffectRandom sits at both index 5 and 7, so the uniform pick in the loops chooses it
        /// with odds 2 in 10, and each other effect with odds 1 in 10.
        /// </summary>
        PpEntryEffect[] EffectArray = new PpEntryEffect[10];
        public CreatePPT()
        {
             EffectArray[0] = PpEntryEffect.ppEffectNone;
		     EffectArray[1] = PpEntryEffect.ppEffectCoverRightUp;
		     EffectArray[2] = PpEntryEffect.ppEffectRandomBarsVertical;
		     EffectArray[3] = PpEntryEffect.ppEffectCoverLeftUp;
		     EffectArray[4] = PpEntryEffect.ppEffectRandomBarsHorizontal;
		     EffectArray[5] = PpEntryEffect.ppEffectRandom;
		     EffectArray[6] = PpEntryEffect.ppEffectBoxIn;
		     EffectArray[7] = PpEntryEffect.ppEffectRandom;
		     EffectArray[8] = PpEntryEffect.ppEffectSplitHorizontalIn;
		     EffectArray[9] = PpEntryEffect.ppEffectZoomOutSlightly;
        }
        /// <summary>
        /// Places each file of pointimages, in order, on its own slide and saves to outputpath;
        /// PowerPoint starts only after the first IsClose check, so a Close before the call returns
        /// without starting it.
        /// </summary>
        public void ShowPresentation(string[] pointimages ,string outputpath )
        {
           
         
                PowerPoint.Application oPPT = null;
                _Presentation pop = null;

                try
                {
                    if (IsClose)
                    {
                        finish = true;
                        return;
                    }


                    oPPT = new PowerPoint.ApplicationClass();

                    oPPT.Visible = MsoTriState.msoCTrue;
                    oPPT.WindowState = PpWindowState.ppWindowMinimized;
                    oPPT.ShowWindowsInTaskbar = MsoTriState.msoFalse;



                    Presentations pres = oPPT.Presentations;
                    // Arguments are ReadOnly false, Untitled true, WithWindow true; the template
                    // opens as an untitled copy, so SaveAs writes outputpath and the template file
                    // stays as it was.
                    pop = pres.Open(m_Template, Office.MsoTriState.msoFalse, Office.MsoTriState.msoTrue, Office.MsoTriState.msoTrue);


                    Slides slidesObj = pop.Slides;

                    for (int i = 0; i < pointimages.Length; i++)
                    {
                        // Close takes effect only here, between slides: a slide already begun is
                        // finished first, and the presentation is closed before SaveAs, so
                        // outputpath is not written.
                        if (IsClose)
                        {
                            pop.Close();
                            oPPT.Quit();
                            System.GC.Collect();
                            finish = true;
                            return;
                        }

                        if (FinallyASlide != null)
                        {
                            FinallyASlide(100010, new EventArgs());
                        }

                        // Adding at index i + 1 keeps the slides in the order of pointimages,
                        // ahead of any slides the template already holds; the first shape's font
                        // is set to 48, but no text is put in it.
                        _Slide slideObj = slidesObj.Add(i + 1, PpSlideLayout.ppLayoutTitleOnly);
                        PowerPoint.TextRange titleRange = slideObj.Shapes.Item(1).TextFrame.TextRange;
                        titleRange.Font.Size = 48;


                        #region 绝对比例  V1.2b
                        Image img;
                        float originalwidth;
                        float originalHight;
                        float originalLeft;
                        float originalTop;
                        // Opened read-only with read sharing, an 8-byte buffer and async mode; img
                        // is disposed inside the using block because an Image made from a stream
                        // needs that stream open for its whole life.
                        using (FileStream fs = new FileStream(pointimages[i], FileMode.Open, FileAccess.Read, FileShare.Read, 8, true))
                        {
                             img = System.Drawing.Image.FromStream(fs,true,false);

                            if (FinallyASlide != null)
                            {
                                FinallyASlide(100030, new EventArgs());
                            }
                            float tmpwidth = img.Width;
                            float tmpheight = img.Height;

                            // Maps 1280 by 960 pixels onto 720 by 540 points and centers the
                            // picture there; for 640 by 480: width 640*720/1280 = 360, left
                            // (720-360)/2 = 180, height 540*480/960 = 270, top (540-270)/2 = 135.
                            // Both factors are 0.5625, so the aspect ratio is kept, and a picture
                            // larger than 1280 by 960 gets a negative left or top.
                            originalwidth = tmpwidth * 720 / 1280;
                            originalLeft = (720 - originalwidth) / 2;

                            originalHight = 540 * tmpheight / 960;
                            originalTop = (540 - originalHight) / 2;

                            img.Dispose(); 
                        }
                        #endregion

                        if (FinallyASlide != null)
                        {
                            FinallyASlide(100070, new EventArgs());
                        }
                        // LinkToFile false and SaveWithDocument true embed the picture, so the
                        // saved show does not depend on the file at pointimages[i].
                        slideObj.Shapes.AddPicture(pointimages[i], Office.MsoTriState.msoFalse, Office.MsoTriState.msoTrue, originalLeft, originalTop,
                        originalwidth, originalHight);

                        // Range(i + 1) returns the slide just added; with AdvanceOnTime on, the
                        // show moves on after 3 seconds without a click.
                        SlideShowTransition transition = slidesObj.Range(i + 1).SlideShowTransition;
                        transition.AdvanceOnTime = MsoTriState.msoTrue;
                        transition.AdvanceTime = 3;

                        if (FinallyASlide != null)
                        {
                            FinallyASlide(100090, new EventArgs());
                        }
                        // Picks the entry transition from any of EffectArray's entries.
                        transition.EntryEffect = EffectArray[MyEffectRandom.Next(0, EffectArray.Length)];

                        if (FinallyASlide != null)
                        {
                            FinallyASlide(100100, new EventArgs());
                        }


                        if (FinallyASlide != null)
                        {
                            FinallyASlide(i, new EventArgs());
                        }
                    }

                    


                    // ppSaveAsShow writes a file that opens straight into the slide show, without
                    // embedded TrueType fonts; Close and Quit then end this PowerPoint instance.
                    pop.SaveAs(outputpath, PowerPoint.PpSaveAsFileType.ppSaveAsShow, Office.MsoTriState.msoFalse);   
                    pop.Close();
                    oPPT.Quit();

                    System.GC.Collect();

                    finish = true;

                }
                catch (Exception ex)
                {
                    // A failed run closes the presentation and quits PowerPoint before rethrowing,
                    // so no hidden PowerPoint is left running.
                    if (pop != null) pop.Close();
                    if (oPPT != null) oPPT.Quit();
                    throw ex;
                    
                }
           
            finally
            {

                // Runs on success, on an early return after Close and when the exception is
                // rethrown, so finish is true once the call has ended.
                this.finish = true;
            }
        }



        /// <summary>
        /// Static and seeded with 10, so each process yields the same sequence of effects, shared
        /// by both build methods across all instances.
        /// </summary>
        private static Random MyEffectRandom = new Random(10);

        /// <summary>
        /// Same flow as ShowPresentation, except that each picture goes through
        /// CReduImg.GetHaveBackReduImage with Size(1280, 960) and the slide embeds a numbered JPEG
        /// of the result.
        /// </summary>
        public void ShowPresentationZip(string[] pointimages, string outputpath)
        {


            PowerPoint.Application oPPT = null;
            _Presentation pop = null;
            // Declared outside the try so the catch block can dispose the reduced image of a
            // picture that failed partway.
            Image imgafterCompress = null;
            try
            {
                if (IsClose)
                {
                    finish = true;
                    return;
                }


                oPPT = new PowerPoint.ApplicationClass();

                oPPT.Visible = MsoTriState.msoCTrue;
                oPPT.WindowState = PpWindowState.ppWindowMinimized;
                oPPT.ShowWindowsInTaskbar = MsoTriState.msoFalse;



                Presentations pres = oPPT.Presentations;
                pop = pres.Open(m_Template, Office.MsoTriState.msoFalse, Office.MsoTriState.msoTrue, Office.MsoTriState.msoTrue);


                Slides slidesObj = pop.Slides;


                _Slide slideObj ;
                PowerPoint.TextRange titleRange ;
                SlideShowTransition transition ;

                // The folder is deleted with its contents and recreated at the start of each run,
                // so the numbered JPEGs in it come from this run.
                string PicFolder = Path.GetTempPath()+"\\5dfppt";
                if (Directory.Exists(PicFolder))
                {
                    Directory.Delete(PicFolder, true);
                }
                Directory.CreateDirectory(PicFolder);


                for (int i = 0; i < pointimages.Length; i++)
                {
                    if (IsClose)
                    {
                        pop.Close();
                        oPPT.Quit();
                        System.GC.Collect();
                        finish = true;
                        return;
                    }

                    if (FinallyASlide != null)
                    {
                        FinallyASlide(100010, new EventArgs());
                    }

                   slideObj  = slidesObj.Add(i + 1, PpSlideLayout.ppLayoutTitleOnly);
                    titleRange  = slideObj.Shapes.Item(1).TextFrame.TextRange;
                    titleRange.Font.Size = 48;


                    #region 绝对比例  V1.2
                    Image img;
                    float originalwidth;
                    float originalHight;
                    float originalLeft;
                    float originalTop;
                    using (FileStream fs = new FileStream(pointimages[i], FileMode.Open, FileAccess.Read, FileShare.Read, 8, true))
                    {
                        img = Image.FromStream(fs, true, false);

                        // Size and offsets below come from the reduced image, with the same 0.5625
                        // mapping as ShowPresentation; img is freed inside the using block, while
                        // imgafterCompress lives on until its JPEG is placed.
                        imgafterCompress = CReduImg.GetHaveBackReduImage(new Size(1280, 960), img, Color.Transparent);

                        if (FinallyASlide != null)
                        {
                            FinallyASlide(100030, new EventArgs());
                        }

                        float tmpwidth = imgafterCompress.Width;
                        float tmpheight = imgafterCompress.Height;

                        originalwidth = tmpwidth * 720 / 1280;
                        originalLeft = (720 - originalwidth) / 2;

                        originalHight = 540 * tmpheight / 960;
                        originalTop = (540 - originalHight) / 2;

                        img.Dispose();
                    }
                    #endregion
                    // The name is the zero-based index, e.g. 0.jpg for the first picture, so
                    // AddPicture below reads back exactly the file written for this slide.
                    CReduImg.SaveJpeg(PicFolder + "\\" + i.ToString() + ".jpg", imgafterCompress);

                    if (FinallyASlide != null)
                    {
                        FinallyASlide(100070, new EventArgs());
                    }
                    slideObj.Shapes.AddPicture(PicFolder + "\\" + i.ToString() + ".jpg", Office.MsoTriState.msoFalse, Office.MsoTriState.msoTrue, originalLeft, originalTop,
                  originalwidth, originalHight);

                    // The picture is embedded by now, so the reduced bitmap is no longer needed;
                    // the reference stays in imgafterCompress until the next picture replaces it.
                    imgafterCompress.Dispose();

                    transition  = slidesObj.Range(i + 1).SlideShowTransition;
                    transition.AdvanceOnTime = MsoTriState.msoTrue;
                    transition.AdvanceTime = 3;

                    if (FinallyASlide != null)
                    {
                        FinallyASlide(100090, new EventArgs());
                    }
                    transition.EntryEffect = EffectArray[MyEffectRandom.Next(0, EffectArray.Length)];

                    if (FinallyASlide != null)
                    {
                        FinallyASlide(100100, new EventArgs());
                    }


                    if (FinallyASlide != null)
                    {
                        FinallyASlide(i, new EventArgs());
                    }
                }




                pop.SaveAs(outputpath, PowerPoint.PpSaveAsFileType.ppSaveAsShow, Office.MsoTriState.msoFalse);
                pop.Close();
                oPPT.Quit();

                System.GC.Collect();

                finish = true;

            }
            catch (Exception ex)
            {
                // As in ShowPresentation; the reduced image of the failed picture is freed too.
                if (imgafterCompress != null) imgafterCompress.Dispose();
                if (pop != null) pop.Close();
                if (oPPT != null) oPPT.Quit();
                throw ex;

            }

            finally
            {

                this.finish = true;
            }
        }
        /// <summary>
        /// Set by Close and polled by both build methods; nothing here clears it, so after Close
        /// every later build on this instance returns at its first check without starting
        /// PowerPoint.
        /// </summary>
        bool IsClose = false;
        /// <summary>
        /// Only requests a stop and does not wait; a running build sees it at its next check,
        /// before the next slide.
        /// </summary>
        public void Close()
        {
            IsClose = true;
        }
    }
}
