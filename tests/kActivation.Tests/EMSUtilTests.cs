/*
 * Checks that an activation written by ObjectToXML and read back by XMLToObject keeps its one C2V
 * attribute even when the value is itself markup. It also checks that joinIntegerArray puts the
 * separator only between numbers and gives an empty string for none, and that
 * checkForEMSWrapperType accepts XmlDocument but throws for int.
 */
using System;
using System.Xml;
using EMS;
using Xunit;

public class EMSUtilTests
{
    [Fact]
    public void ActivationWrittenAsXmlLoadsAndKeepsItsC2V()
    {
        activation act = new activation();
        act.activationInput = new activationInput();
        act.activationInput.activationAttribute = new activationAttribute[] { new activationAttribute(activationAttributeAttributeName.C2V, "<hasp_info/>") };

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(EMSUtil.ObjectToXML(act));
        activation back = (activation)EMSUtil.XMLToObject(doc, typeof(activation));

        activationAttribute attr = Assert.Single(back.activationInput.activationAttribute);
        Assert.Equal(activationAttributeAttributeName.C2V, attr.attributeName);
        Assert.Equal("<hasp_info/>", attr.attributeValue);
    }

    [Fact]
    public void JoinsIntegersAndConvertsTextToHex()
    {
        Assert.Equal("1-20-300", EMSUtil.joinIntegerArray(new int[] { 1, 20, 300 }, "-"));
        Assert.Equal("", EMSUtil.joinIntegerArray(new int[0], "-"));
        // Each character becomes two lowercase hex digits: K is 4b and the newline 0a.
        Assert.Equal("4b0a", EMSUtil.StringToHex("K\n"));
    }

    [Fact]
    public void WrapperTypeCheckRefusesOtherTypes()
    {
        EMSUtil.checkForEMSWrapperType(typeof(XmlDocument));
        Assert.Throws<Exception>(() => EMSUtil.checkForEMSWrapperType(typeof(int)));
    }
}
