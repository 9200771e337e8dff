// Stand-in for the tax authority's SAF-T sender, sendSaft.jar, that RalnoRa.NET's Utils/AutoSendSaft.cs runs as
//   java -jar sendSaft.jar [-t] -n USER -p PASSWORD -a YEAR -m MONTH -op enviar -i SAFT.xml -o RESPONSE.xml
// It calls no service: it plays the tax authority on this machine and writes the answer to RESPONSE.xml as
// <response code="200"><name>value</name>...</response>, or <response code="-N"><errors><error>-N:text</error>...
// The accounts it accepts are the environment variable SENDSAFT_ACCOUNTS ("user:password", comma-separated);
// with none set every login is refused. The file must be a SAF-T AuditFile of the user's tax number (the part of
// the user before '/') whose period covers the month; the answer counts the month's sales invoices and adds up
// their net and gross totals.
import java.io.File;
import java.io.FileOutputStream;
import java.io.OutputStreamWriter;
import java.io.Writer;
import java.math.BigDecimal;
import java.nio.charset.StandardCharsets;
import java.util.ArrayList;
import java.util.HashMap;
import java.util.List;
import java.util.Map;
import javax.xml.parsers.DocumentBuilderFactory;
import org.w3c.dom.Document;
import org.w3c.dom.Element;
import org.w3c.dom.NodeList;

public class SendSaft {
    public static void main(String[] args) throws Exception {
        Map<String, String> options = new HashMap<>();
        for (int i = 0; i < args.length; i++) {
            if (args[i].equals("-t")) continue;
            if (args[i].startsWith("-") && i + 1 < args.length) options.put(args[i], args[++i]);
        }
        String output = options.get("-o");
        if (output == null) {
            System.err.println("usage: -n USER -p PASSWORD -a YEAR -m MONTH -op enviar -i FILE -o RESPONSE");
            System.exit(1);
        }
        List<String> errors = new ArrayList<>();
        Map<String, String> result = new java.util.LinkedHashMap<>();
        int code = send(options, errors, result);
        write(output, code, errors, result);
        System.out.println("code " + code);
    }

    private static int send(Map<String, String> o, List<String> errors, Map<String, String> result) {
        String user = o.getOrDefault("-n", ""), password = o.getOrDefault("-p", "");
        if (!"enviar".equals(o.get("-op"))) return fail(errors, -1, "Operação desconhecida: " + o.get("-op"));
        boolean known = false;
        String accounts = System.getenv("SENDSAFT_ACCOUNTS");
        if (accounts != null)
            for (String account : accounts.split(","))
                known |= account.equals(user + ":" + password);
        if (!known) return fail(errors, -2, "Autenticação inválida: utilizador ou senha errados");

        int year, month;
        try {
            year = Integer.parseInt(o.get("-a"));
            month = Integer.parseInt(o.get("-m"));
        } catch (RuntimeException e) {
            return fail(errors, -1, "Ano ou mês inválido");
        }
        if (month < 1 || month > 12) return fail(errors, -1, "Mês inválido: " + month);
        String period = String.format("%04d-%02d", year, month);

        Document saft;
        try {
            DocumentBuilderFactory factory = DocumentBuilderFactory.newInstance();
            factory.setNamespaceAware(true);
            factory.setFeature("http://apache.org/xml/features/disallow-doctype-decl", true);
            saft = factory.newDocumentBuilder().parse(new File(o.getOrDefault("-i", "")));
        } catch (Exception e) {
            return fail(errors, -3, "Ficheiro inválido: " + e.getMessage());
        }
        Element root = saft.getDocumentElement();
        if (!"AuditFile".equals(root.getLocalName())) return fail(errors, -3, "Ficheiro inválido: não é um ficheiro SAF-T");

        String nif = user.contains("/") ? user.substring(0, user.indexOf('/')) : user;
        if (!nif.equals(text(root, "TaxRegistrationNumber"))) return fail(errors, -4, "O NIF do ficheiro não é o do utilizador " + nif);
        String start = text(root, "StartDate"), end = text(root, "EndDate");
        if (start.length() < 7 || end.length() < 7 || start.substring(0, 7).compareTo(period) > 0 || end.substring(0, 7).compareTo(period) < 0)
            return fail(errors, -5, "O período do ficheiro (" + start + " a " + end + ") não inclui " + period);

        int count = 0;
        BigDecimal net = BigDecimal.ZERO, gross = BigDecimal.ZERO;
        NodeList invoices = root.getElementsByTagNameNS("*", "Invoice");
        for (int i = 0; i < invoices.getLength(); i++) {
            Element invoice = (Element) invoices.item(i);
            if (!text(invoice, "InvoiceDate").startsWith(period)) continue;
            count++;
            net = net.add(number(text(invoice, "NetTotal")));
            gross = gross.add(number(text(invoice, "GrossTotal")));
        }
        String entries = text(root, "NumberOfEntries");
        if (!entries.isEmpty() && Integer.parseInt(entries) != invoices.getLength())
            return fail(errors, -6, "NumberOfEntries (" + entries + ") difere do número de faturas (" + invoices.getLength() + ")");

        result.put("nif", nif);
        result.put("periodo", period);
        result.put("documentos", Integer.toString(count));
        result.put("totalLiquido", net.toPlainString());
        result.put("totalBruto", gross.toPlainString());
        return 200;
    }

    private static int fail(List<String> errors, int code, String message) {
        errors.add(code + ":" + message);
        return code;
    }

    private static String text(Element parent, String name) {
        NodeList nodes = parent.getElementsByTagNameNS("*", name);
        return nodes.getLength() == 0 ? "" : nodes.item(0).getTextContent().trim();
    }

    private static BigDecimal number(String text) {
        return text.isEmpty() ? BigDecimal.ZERO : new BigDecimal(text);
    }

    private static void write(String path, int code, List<String> errors, Map<String, String> result) throws Exception {
        StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<response code=\"" + code + "\">");
        if (code == 200) {
            for (Map.Entry<String, String> entry : result.entrySet())
                xml.append('<').append(entry.getKey()).append('>').append(escape(entry.getValue())).append("</").append(entry.getKey()).append('>');
        } else {
            xml.append("<errors>");
            for (String error : errors) xml.append("<error>").append(escape(error)).append("</error>");
            xml.append("</errors>");
        }
        xml.append("</response>\n");
        try (Writer writer = new OutputStreamWriter(new FileOutputStream(path), StandardCharsets.UTF_8)) {
            writer.write(xml.toString());
        }
    }

    private static String escape(String text) {
        return text.replace("&", "&amp;").replace("<", "&lt;").replace(">", "&gt;");
    }
}
