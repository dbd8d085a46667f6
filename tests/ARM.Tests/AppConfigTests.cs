/*
 * Checks that an ARMAppConfig written by SaveConfig comes back the same from LoadConfig, and that
 * the main window, started with no saved file, writes one when it closes with both splitter
 * distances at 480. Both tests first create c:/ACC/Config. They belong to the serial-lines
 * collection, so xUnit runs them one at a time with the other tests in it.
 */
using System.Collections.Generic;
using System.IO;
using ARMCustGUI;
using Xunit;

namespace ARM.Tests
{
    [Collection("serial lines")]
    public class AppConfigTests
    {
        [Fact]
        public void SettingsAreWrittenAndReadBack()
        {
            Directory.CreateDirectory("c:/ACC/Config");
            var cfg = new ARMAppConfig { SplitterMainDistance = 321, WorkingDirectory = "work",
                PreviousDirs = new List<string> { "a", "b" }, ReportUseStdUnits = true };
            Assert.True(ARMAppConfigFile.SaveConfig(cfg));

            var back = ARMAppConfigFile.LoadConfig();
            Assert.Equal(321, back.SplitterMainDistance);
            Assert.Equal("work", back.WorkingDirectory);
            Assert.Equal(new[] { "a", "b" }, back.PreviousDirs);
            Assert.True(back.ReportUseStdUnits);
            // ReportTranslationFile is not set on cfg, so this value is whatever ARMAppConfig or
            // LoadConfig fills in, not a saved setting.
            Assert.Equal(@"c:\acc\config\ReportXlate.json", back.ReportTranslationFile);
        }

        [Fact]
        public void MainWindowStartsWithDefaultsAndSavesOnClose()
        {
            Directory.CreateDirectory("c:/ACC/Config");
            // Mono writes the program's file at times under its literal name, backslashes and all,
            // at times mapped into c:/ACC/Config: both go.
            File.Delete(@"c:\ACC\Config\ARMAppConfig.xml");
            File.Delete("c:/ACC/Config/ARMAppConfig.xml");
            Assert.Null(ARMAppConfigFile.LoadConfig());

            var form = new FormMain();
            form.Show();
            form.Close();

            var saved = ARMAppConfigFile.LoadConfig();
            Assert.Equal(480, saved.SplitterMainDistance);
            Assert.Equal(480, saved.SplitterViewerDistance);
        }
    }
}
